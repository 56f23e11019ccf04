/*
 * Paging and sorting input for a patient list, with optional filters: id and user-id lists, code,
 * name, username, email, phone and active flag.
 */
namespace gardenor.lims.adminpanel.Patient;

public class PatientGetListDto : PagedAndSortedResultRequestDto
{
    public List<Guid>? Ids { get; set; }

    public int? LisPatientId { get; set; }

    public List<Guid>? UserIds { get; set; }

    public string? Code { get; set; }

    public string? Name { get; set; }

    public string? UserName { get; set; }

    public string? Email { get; set; }

    public string? PhoneNumber { get; set; }

    public bool? IsActive { get; set; }
}
