// Stand-in server: the in-memory data, seeded from seed.json. Each area adds its own lists in a
// partial file (Store.<Area>.cs); every read and write holds Gate.
//
// Seeded sign-ins (login = phone, e-mail or user name; all in Cameroon, country 30000000-...-000000000001):
//   admin      670000001 admin@quaverix.test      Admin@123  organization_admin + organization_manager  user 10000000-0000-0000-0000-000000000001, employee 20000000-0000-0000-0000-000000000001, branch 1
//   supervisor 670000002 supervisor@quaverix.test Super@123  organization_branch_manager                  user/employee ...-000000000002, branch 1
//   agent      670000003 agent@quaverix.test      Agent@123  organization_bgo                             user/employee ...-000000000003, branch 1
//   newagent   670000004 newagent@quaverix.test   Temp@123   organization_bgo, must change password       user/employee ...-000000000004, branch 2
// Branches 70000000-0000-0000-0000-00000000000{1,2}; currencies 4000..., business types 5000..., roles 6000...
using System.Text.Json;
using QUAVERIX.Models.Dtos;

namespace QUAVERIX.Api;

public partial class Store
{
    public readonly object Gate = new();
    public List<StoredUser> Users { get; } = new();
    public List<EmployeeDto> Employees { get; } = new();
    public List<DirectoryItemDto> DirectoryItems { get; } = new();
    public List<LookupDetailsDto> Roles { get; } = new();
    public List<Branch> Branches { get; } = new();
    readonly Dictionary<string, StoredUser> _tokens = new();

    public static Store Load(string seedFile)
    {
        var store = new Store();
        using var doc = JsonDocument.Parse(File.ReadAllText(seedFile));
        store.Seed(doc.RootElement);
        return store;
    }

    void Seed(JsonElement root)
    {
        DirectoryItems.AddRange(root.GetProperty("directory_items").Deserialize<List<DirectoryItemDto>>()!);
        Roles.AddRange(root.GetProperty("roles").Deserialize<List<LookupDetailsDto>>()!);
        foreach (var a in root.GetProperty("organization_accounts").EnumerateArray())
            OrganizationAccounts.Add(new OrganizationAccount { Id = a.GetProperty("id").GetGuid(), DisplayName = a.GetProperty("name").GetString()! });
        foreach (var b in root.GetProperty("branches").EnumerateArray())
            Branches.Add(new Branch { Id = b.GetProperty("id").GetGuid(), Name = b.GetProperty("name").GetString()! });
        foreach (var u in root.GetProperty("users").EnumerateArray())
        {
            var dto = u.Deserialize<UserDto>()!;
            dto.Roles = RolesFor(u.GetProperty("role_codes").Deserialize<string[]>()!);
            Users.Add(new StoredUser { Dto = dto, Password = u.GetProperty("password").GetString()! });
            var employee = u.GetProperty("employee").Deserialize<EmployeeDto>()!;
            (employee.UserId, employee.FirstName, employee.LastName, employee.Email, employee.Phone, employee.CountryId) =
                (dto.Id, dto.FirstName, dto.LastName, dto.Email, dto.Phone, dto.CountryId);
            Employees.Add(employee);
        }
    }

    /// <summary>The user roles for role codes; unknown codes are skipped.</summary>
    public List<UserRoleDto> RolesFor(IEnumerable<string> codes) =>
        Roles.Where(r => codes.Contains(r.Description)).Select(r => new UserRoleDto { Role = new RoleDto { Id = r.Id, Code = r.Description } }).ToList();

    /// <summary>The user whose phone, e-mail or user name is the login (case-insensitive).</summary>
    public StoredUser? FindUser(string login)
    {
        lock (Gate)
            return Users.FirstOrDefault(u => new[] { u.Dto.Phone, u.Dto.Email, u.Dto.UserName }
                .Any(x => string.Equals(x, login.Trim(), StringComparison.OrdinalIgnoreCase)));
    }

    public EmployeeDto? EmployeeOfUser(Guid userId)
    {
        lock (Gate) return Employees.FirstOrDefault(e => e.UserId == userId);
    }

    /// <summary>The role codes a holder of roleCode may give a new employee (the app's own map).</summary>
    public static string[] AllowedRoles(string roleCode) => roleCode switch
    {
        "bca_admin" => ["organization_admin", "bca_admin"],
        "organization_admin" => ["organization_office_admin", "organization_client", "organization_bgo", "organization_branch_manager"],
        "organization_branch_manager" => ["organization_office_admin", "organization_client", "organization_bgo"],
        "organization_office_admin" or "organization_operator_manager" => ["organization_bgo"],
        "organization_manager" or "organization_executive_manager" => ["organization_branch_manager", "organization_client",
            "organization_office_admin", "organization_admin", "organization_bgo", "organization_accountant", "organization_hr_manager"],
        "organization_bgo" => ["organization_client"],
        _ => []
    };

    public StoredUser? UserForToken(string token)
    {
        lock (Gate) return _tokens.GetValueOrDefault(token);
    }

    public string IssueToken(StoredUser user)
    {
        var token = Convert.ToHexString(Guid.NewGuid().ToByteArray()) + Convert.ToHexString(Guid.NewGuid().ToByteArray());
        lock (Gate) _tokens[token] = user;
        return token;
    }
}

public class StoredUser
{
    public UserDto Dto { get; set; } = new();
    public string Password { get; set; } = "";
}

public class Branch
{
    public Guid Id { get; set; }
    public string Name { get; set; } = "";
}
