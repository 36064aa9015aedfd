// Stand-in server: the employee records' rules (list, create with a user, edit, states, client managers).
using System.Reflection;
using System.Text.Json.Serialization;
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;

namespace QUAVERIX.Api;

public partial class Store
{
    public List<ClientManagerDto> ClientManagers { get; } = new();

    /// <summary>Employees not deleted, sorted by a property (C# or JSON name, default employee number), then paged.</summary>
    public List<EmployeeDto> ListEmployees(int limit, int offset, string? sortBy, string? sortDirection)
    {
        var key = (sortBy ?? "").Replace("_", "");
        var prop = typeof(EmployeeDto).GetProperties().FirstOrDefault(p => string.Equals(p.Name, key, StringComparison.OrdinalIgnoreCase)
            || string.Equals(p.GetCustomAttribute<JsonPropertyNameAttribute>()?.Name.Replace("_", ""), key, StringComparison.OrdinalIgnoreCase))
            ?? typeof(EmployeeDto).GetProperty(nameof(EmployeeDto.EmployeeNo))!;
        lock (Gate)
        {
            var live = Employees.Where(e => e.State != nameof(BusinessEntityState.Deleted));
            var sorted = string.Equals(sortDirection, "desc", StringComparison.OrdinalIgnoreCase)
                ? live.OrderByDescending(prop.GetValue) : live.OrderBy(prop.GetValue);
            var page = sorted.Skip(Math.Max(offset, 0));
            return (limit > 0 ? page.Take(limit) : page).ToList();
        }
    }

    public EmployeeDto? FindEmployee(Guid id)
    {
        lock (Gate) return Employees.FirstOrDefault(e => e.Id == id);
    }

    /// <summary>Creates the employee and its user (the given roles and password) in the creator's branch.</summary>
    public (EmployeeDto? Employee, string? Error) CreateEmployee(CreateEmployeeModel m, StoredUser creator)
    {
        if (new[] { m.FirstName, m.LastName, m.Phone, m.Email }.Any(string.IsNullOrWhiteSpace))
            return (null, "First name, last name, phone and e-mail are required");
        if (string.IsNullOrWhiteSpace(m.UserPassword))
            return (null, "A password is required");
        m.Roles ??= [];
        var allowed = creator.Dto.Roles.SelectMany(r => AllowedRoles(r.Role.Code)).ToHashSet();
        if (m.Roles.Length == 0)
            return (null, "A role is required");
        if (m.Roles.FirstOrDefault(r => !allowed.Contains(r)) is { } refused)
            return (null, "You may not grant the role " + refused);
        lock (Gate)
        {
            if (!DirectoryItems.Any(c => c.Id == m.CountryId && c.Kind == nameof(DirectoryItemKinds.Country)))
                return (null, "Unknown country");
            if (LoginTaken(m.Phone!, m.Email!, null))
                return (null, "A user with this phone or e-mail already exists");
            var user = new StoredUser
            {
                Password = m.UserPassword!,
                Dto = new UserDto { Id = Guid.NewGuid(), UserName = m.Email!.Trim(), Email = m.Email.Trim(), Phone = m.Phone!.Trim(),
                    FirstName = m.FirstName!.Trim(), LastName = m.LastName!.Trim(), CountryId = m.CountryId, Roles = RolesFor(m.Roles) }
            };
            var number = Employees.Select(e => int.TryParse(e.EmployeeNo?.TrimStart('E', 'M', 'P'), out var n) ? n : 0).DefaultIfEmpty().Max() + 1;
            var employee = new EmployeeDto
            {
                Id = Guid.NewGuid(), EmployeeNo = $"EMP{number:0000}", FirstName = user.Dto.FirstName, LastName = user.Dto.LastName,
                Email = user.Dto.Email, Phone = user.Dto.Phone, Address = m.Address, Dob = m.Dob, Gender = m.Gender,
                State = nameof(BusinessEntityState.Active), CreatedAt = DateTime.UtcNow, CountryId = m.CountryId,
                BranchId = Employees.FirstOrDefault(e => e.UserId == creator.Dto.Id)?.BranchId ?? Branches[0].Id, UserId = user.Dto.Id
            };
            Users.Add(user);
            Employees.Add(employee);
            return (employee, null);
        }
    }

    /// <summary>Changes the fields given (null or empty ones stay) and keeps the employee's user in step.</summary>
    public (EmployeeDto? Employee, string? Error) EditEmployee(Guid id, EditEmployeeModel m)
    {
        lock (Gate)
        {
            var e = Employees.FirstOrDefault(x => x.Id == id);
            if (e is null) return (null, "Employee not found");
            var phone = string.IsNullOrWhiteSpace(m.Phone) ? e.Phone : m.Phone.Trim();
            var email = string.IsNullOrWhiteSpace(m.Email) ? e.Email : m.Email.Trim();
            if (LoginTaken(phone!, email!, e.UserId))
                return (null, "A user with this phone or e-mail already exists");
            e.FirstName = string.IsNullOrWhiteSpace(m.FirstName) ? e.FirstName : m.FirstName.Trim();
            e.LastName = string.IsNullOrWhiteSpace(m.LastName) ? e.LastName : m.LastName.Trim();
            e.Title = m.Title ?? e.Title;
            e.Address = m.Address ?? e.Address;
            e.Dob = m.Dob ?? e.Dob;
            e.CountryId = m.CountryId == Guid.Empty ? e.CountryId : m.CountryId;
            (e.Phone, e.Email, e.Gender) = (phone, email, m.Gender);
            var user = Users.FirstOrDefault(u => u.Dto.Id == e.UserId)?.Dto;
            if (user is not null)
                (user.FirstName, user.LastName, user.Phone, user.Email, user.CountryId) = (e.FirstName, e.LastName, e.Phone, e.Email, e.CountryId);
            return (e, null);
        }
    }

    public EmployeeDto? SetEmployeeState(Guid id, BusinessEntityState state)
    {
        lock (Gate)
        {
            var e = Employees.FirstOrDefault(x => x.Id == id);
            if (e is not null) e.State = state.ToString();
            return e;
        }
    }

    /// <summary>Sets the employee as the client's only manager.</summary>
    public ClientManagerDto AssignManager(Guid employeeId, Guid clientId)
    {
        var link = new ClientManagerDto { EmployeeId = employeeId, ClientId = clientId };
        lock (Gate)
        {
            ClientManagers.RemoveAll(x => x.ClientId == clientId);
            ClientManagers.Add(link);
        }
        return link;
    }

    public ClientManagerDto? RemoveManager(Guid employeeId, Guid clientId)
    {
        lock (Gate)
        {
            var link = ClientManagers.FirstOrDefault(x => x.EmployeeId == employeeId && x.ClientId == clientId);
            if (link is not null) ClientManagers.Remove(link);
            return link;
        }
    }

    /// <summary>Gives a user-less employee a user (no role, a temporary password to change at first sign-in).</summary>
    public (UserDto? User, string? Password, string? Error) GenerateUser(Guid employeeId)
    {
        lock (Gate)
        {
            var e = Employees.FirstOrDefault(x => x.Id == employeeId);
            if (e is null) return (null, null, "Employee not found");
            if (Users.Any(u => u.Dto.Id == e.UserId)) return (null, null, "This employee already has a user");
            if (LoginTaken(e.Phone ?? "", e.Email ?? "", null)) return (null, null, "A user with this phone or e-mail already exists");
            var user = new StoredUser
            {
                Password = "Tmp-" + Guid.NewGuid().ToString("N")[..8],
                Dto = new UserDto { Id = Guid.NewGuid(), UserName = e.Email ?? e.Phone, Email = e.Email, Phone = e.Phone, FirstName = e.FirstName,
                    LastName = e.LastName, CountryId = e.CountryId, RequireChangePassword = true }
            };
            Users.Add(user);
            e.UserId = user.Dto.Id;
            return (user.Dto, user.Password, null);
        }
    }

    bool LoginTaken(string phone, string email, Guid? exceptUser) => Users.Any(u => u.Dto.Id != exceptUser
        && (string.Equals(u.Dto.Phone, phone.Trim(), StringComparison.OrdinalIgnoreCase) || string.Equals(u.Dto.Email, email.Trim(), StringComparison.OrdinalIgnoreCase)));
}
