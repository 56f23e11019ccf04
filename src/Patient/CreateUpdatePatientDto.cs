/*
 * Lists the patient fields that create and update input share. Identity type, nationality and
 * title each come as an id with a name beside it. The address comes as a free line plus an
 * optional CreateUpdateAddressDto.
 */
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.Shared;

namespace gardenor.lims.adminpanel.Patient;

/// <summary>
/// The patient fields that creating and updating a patient share.
/// </summary>
public abstract class CreateUpdatePatientDto
{
    public int? LisPatientId { get; set; }

    public string Code { get; set; }

    public string GivenName { get; set; }

    public string? MiddleName { get; set; }

    public string? LastName { get; set; }

    public DateTime DateOfBirth { get; set; }

    public GenderEnum Gender { get; set; }

    public string? UserName { get; set; }

    public string? Email { get; set; }

    public string? Password { get; set; }

    public string? PhoneNumber { get; set; }

    public bool IsActive { get; set; }

    public bool LockoutEnabled { get; set; }

    /// <summary>
    /// SignatureImage and UserPhoto are Guid references, not image data.
    /// </summary>
    public Guid? SignatureImage { get; set; }

    public Guid? UserPhoto { get; set; }

    public string? BloodGroup { get; set; }

    /// <summary>
    /// Height and Weight are nullable here, while PatientEntity stores them as plain decimals. Its
    /// Update keeps the stored value when the incoming one is null.
    /// </summary>
    public decimal? Height { get; set; }

    public decimal? Weight { get; set; }

    public string? InsuranceNumber { get; set; }

    public string? AddressLine { get; set; }

    public CreateUpdateAddressDto? Address { get; set; }

    public Guid? IdentityTypeId { get; set; }

    public string? IdentityTypeName { get; set; }

    public string? IdentityTypeValue { get; set; }

    public Guid? NationalityId { get; set; }

    public string? NationalityName { get; set; }

    public Guid? TitleId { get; set; }

    public string? TitleName { get; set; }
}
