namespace gardenor.lims.adminpanel.GlabPatient;

/// <summary>
/// GLAB's event for a patient changed there, with the fields of GlabPatientCreatedEto and the
/// patient's user name.
/// </summary>
public class GlabPatientUpdatedEto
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

    public string? UserName { get; set; }

    public string TenantName { get; set; }
}
