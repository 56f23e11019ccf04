/*
 * Fields shared by doctor creation and update: name and login data, licence, address, financial
 * disclosure, patient discount, image ids, a note, and lists of additional info, GlabUsers and
 * specialties. Among the strings, only Name is non-nullable.
 */
using gardenor.lims.adminpanel.AdditionalInfo;
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.Shared;

namespace gardenor.lims.adminpanel.Doctor;

/// <summary>
/// The doctor fields that creating and updating a doctor share.
/// </summary>
public abstract class CreateUpdateDoctorDto
{
    public string? Code { get; set; }

    public string Name { get; set; }

    public string? SurName { get; set; }

    /// <summary>
    /// UserName, Email and Password matter only when a new login user is created, as
    /// CreateDoctorDto describes.
    /// </summary>
    public string? UserName { get; set; }

    public string? Email { get; set; }

    public string? Password { get; set; }

    public string? PhoneNumber { get; set; }

    public bool IsActive { get; set; }

    public bool LockoutEnabled { get; set; }

    public string? MedicalLicenseNumber { get; set; }

    public string? AddressLine { get; set; }

    public CreateUpdateAddressDto? Address { get; set; }

    public FinancialDisclosureTypeEnum FinancialDisclosureType { get; set; }

    public decimal FinancialDisclosureValue { get; set; }

    public decimal PatientDiscount { get; set; }

    /// <summary>
    /// Both are ids, not image data.
    /// </summary>
    public Guid? SignatureImage { get; set; }

    public Guid? UserPhoto { get; set; }

    public string? Note { get; set; }

    public List<AdditionalInfoDtoForValueObject>? AdditionalInfo { get; set; }

    public List<CreateUpdateDoctorGlabUserDto>? GlabUsers { get; set; }

    public List<CreateUpdateDoctorSpecialtyDto>? Specialties { get; set; }
}
