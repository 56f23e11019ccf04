namespace gardenor.lims.adminpanel.GlabPatient;

/// <summary>
/// GLAB's event for a patient created there: Code is GLAB's patient id, TitleId GLAB's title id
/// (an adminpanel title's Code) and Gender GLAB's number for it.
/// </summary>
public class GlabPatientCreatedEto
{
    public string Code { get; set; }

    public int? TitleId { get; set; }

    public string? TitleName { get; set; }

    public string FirstName { get; set; }

    public string? MiddleName { get; set; }

    public string? LastName { get; set; }

    public DateTime DateOfBirth { get; set; }

    public int Gender { get; set; }

    public string? MobileNumber { get; set; }

    public string? Password { get; set; }

    public string TenantName { get; set; }
}
