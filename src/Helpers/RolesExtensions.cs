using QUAVERIX.Models.Dtos;

namespace QUAVERIX.Helpers;

/// <summary>Role groups read from a user's role codes.</summary>
public static class RolesExtensions
{
    /// <summary>Field agents, who collect cash and keep customers.</summary>
    public static readonly string[] OperationalRoles = ["organization_bgo", "organization_operator"];

    /// <summary>Those who supervise the agents' operations.</summary>
    public static readonly string[] SupervisorRoles =
    [
        "organization_branch_manager", "organization_operator_manager", "organization_bgo_manager",
        "organization_manager", "organization_executive_manager", "organization_admin"
    ];

    /// <summary>Those who manage the organization's staff.</summary>
    public static readonly string[] StaffRoles =
    [
        "bca_admin", "organization_admin", "organization_office_admin", "organization_hr_manager",
        "organization_manager", "organization_executive_manager"
    ];

    public static bool IsInOperationalRoles(this IEnumerable<UserRoleDto> roles) => roles.IsInAny(OperationalRoles);

    public static bool IsInSupervisorRoles(this IEnumerable<UserRoleDto> roles) => roles.IsInAny(SupervisorRoles);

    public static bool IsInAny(this IEnumerable<UserRoleDto> roles, string[] codes) =>
        roles?.Any(x => codes.Contains(x.Role.Code)) == true;
}
