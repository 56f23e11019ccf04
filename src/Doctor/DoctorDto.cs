/*
 * Read model of a doctor that the doctor app service returns. It holds the login data, names and
 * code, contact details, license, address, financial settings, and the lists of specialties, GLAB
 * users and additional info. One positional constructor sets every member, and it keeps the three
 * lists as the instances it is given rather than copying them.
 */
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.Shared;

namespace gardenor.lims.adminpanel.Doctor;

/// <summary>
/// Id comes from EntityDto&lt;Guid&gt; and is set in the constructor with the rest.
/// </summary>
public class DoctorDto : EntityDto<Guid>
{
    public Guid UserId { get; set; }

    public string UserName { get; set; }

    public string Email { get; set; }

    public string Password { get; set; }

    public string Name { get; set; }

    public string? SurName { get; set; }

    public string? Code { get; set; }

    public bool IsActive { get; set; }

    public string? PhoneNumber { get; set; }

    public Guid? SignatureImage { get; set; }

    public Guid? UserPhoto { get; set; }

    public bool LockoutEnabled { get; set; }

    public string? MedicalLicenseNumber { get; set; }

    public List<DoctorSpecialtyDto> Specialties { get; set; }

    public string? AddressLine { get; set; }

    /// <summary>
    /// Null when the doctor has no region; AddressLine is a separate free-text line kept apart from
    /// it.
    /// </summary>
    public AddressDto? Address { get; set; }

    public DateTime CreationTime { get; set; }

    public DateTime? LastLoginDate { get; set; }

    public FinancialDisclosureTypeEnum FinancialDisclosureType { get; set; }

    public decimal FinancialDisclosureValue { get; set; }

    public decimal PatientDiscount { get; set; }

    public List<DoctorGlabUserDto> GlabUsers { get; set; }

    public List<DoctorAdditionalInfoDto> AdditionalInfo { get; set; }

    public string? Note { get; set; }

    /// <summary>
    /// The parameters are positional and several share a type (user name, e-mail and password are
    /// strings; signature image and photo are Guid?), so a swapped argument still compiles.
    /// </summary>
    public DoctorDto(Guid id, Guid userId, string userName, string email, string password, string name, string? surName, string? code,
        bool isActive, string? phoneNumber, Guid? signatureImage, Guid? userPhoto, bool lockoutEnabled, string? medicalLicenseNumber,
        List<DoctorSpecialtyDto> specialties, string? addressLine, AddressDto? address, DateTime creationTime, DateTime? lastLoginDate,
        FinancialDisclosureTypeEnum financialDisclosureType, decimal financialDisclosureValue, decimal patientDiscount,
        List<DoctorGlabUserDto> glabUsers, List<DoctorAdditionalInfoDto> additionalInfo, string? note)
    {
        Id = id;
        UserId = userId;
        UserName = userName;
        Email = email;
        Password = password;
        Name = name;
        SurName = surName;
        Code = code;
        IsActive = isActive;
        PhoneNumber = phoneNumber;
        SignatureImage = signatureImage;
        UserPhoto = userPhoto;
        LockoutEnabled = lockoutEnabled;
        MedicalLicenseNumber = medicalLicenseNumber;
        Specialties = specialties;
        AddressLine = addressLine;
        Address = address;
        CreationTime = creationTime;
        LastLoginDate = lastLoginDate;
        FinancialDisclosureType = financialDisclosureType;
        FinancialDisclosureValue = financialDisclosureValue;
        PatientDiscount = patientDiscount;
        GlabUsers = glabUsers;
        AdditionalInfo = additionalInfo;
        Note = note;
    }
}
