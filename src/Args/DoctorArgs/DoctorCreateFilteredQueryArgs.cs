/*
 * Doctor query filters: lists of ids and user ids, text fields and an active flag, all nullable.
 */
namespace gardenor.lims.adminpanel.Args.DoctorArgs;

public class DoctorCreateFilteredQueryArgs
{
    public List<Guid>? Ids { get; set; }

    public List<Guid>? UserIds { get; set; }

    public string? Code { get; set; }

    public string? Name { get; set; }

    public string? UserName { get; set; }

    public string? Email { get; set; }

    public string? PhoneNumber { get; set; }

    public bool? IsActive { get; set; }
}
