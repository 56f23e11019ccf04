/*
 * Carries a patient out to callers as one flat object set entirely by its constructor. Where
 * PatientEntity keeps nationality and title as value objects, this DTO has separate id and name
 * fields. The identity type appears as a PatientIdentityTypeDto, the address as an AddressDto, and
 * additional info as a list of PatientAdditionalInfoDto.
 */
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.Shared;

namespace gardenor.lims.adminpanel.Patient;

/// <summary>
/// A patient as screens show it; Name is the given name with the middle name.
/// </summary>
public class PatientDto : EntityDto<Guid>
{
    public Guid? UserId { get; set; }

    public int? LisPatientId { get; set; }

    public string UserName { get; set; }

    public string Password { get; set; }

    public string Email { get; set; }

    public bool IsActive { get; set; }

    public string Name { get; set; }

    public string PhoneNumber { get; set; }

    public Guid? SignatureImage { get; set; }

    public Guid? UserPhoto { get; set; }

    public bool LockoutEnabled { get; set; }

    public DateTime CreationTime { get; set; }

    /// <summary>
    /// LastLoginDate stays null until a login has been recorded on the patient.
    /// </summary>
    public DateTime? LastLoginDate { get; set; }

    public string Code { get; set; }

    public DateTime DateOfBirth { get; set; }

    public GenderEnum Gender { get; set; }

    public List<PatientAdditionalInfoDto> AdditionalInfo { get; set; }

    public AddressDto? Address { get; set; }

    public string? AddressLine { get; set; }

    /// <summary>
    /// Weight and Height are non-nullable decimals, as in PatientEntity, so a patient without them
    /// shows 0.
    /// </summary>
    public decimal Weight { get; set; }

    public decimal Height { get; set; }

    public PatientIdentityTypeDto? IdentityType { get; set; }

    public Guid? NationalityId { get; set; }

    public string? NationalityName { get; set; }

    public Guid? TitleId { get; set; }

    public string? TitleName { get; set; }

    /// <summary>
    /// The constructor takes all 27 values by position, and neighbours often share a type. For
    /// example, weight and height are both decimal, and nationalityId and titleId are both Guid?,
    /// so a swapped pair still compiles and callers must keep the order.
    /// </summary>
    public PatientDto(Guid id, Guid? userId, int? lisPatientId, string userName, string password, string email, bool isActive, string name,
        string phoneNumber, Guid? signatureImage, Guid? userPhoto, bool lockoutEnabled, DateTime creationTime, DateTime? lastLoginDate,
        string code, DateTime dateOfBirth, GenderEnum gender, List<PatientAdditionalInfoDto> additionalInfo, AddressDto? address,
        string? addressLine, decimal weight, decimal height, PatientIdentityTypeDto? identityType, Guid? nationalityId,
        string? nationalityName, Guid? titleId, string? titleName)
    {
        Id = id;
        UserId = userId;
        LisPatientId = lisPatientId;
        UserName = userName;
        Password = password;
        Email = email;
        IsActive = isActive;
        Name = name;
        PhoneNumber = phoneNumber;
        SignatureImage = signatureImage;
        UserPhoto = userPhoto;
        LockoutEnabled = lockoutEnabled;
        CreationTime = creationTime;
        LastLoginDate = lastLoginDate;
        Code = code;
        DateOfBirth = dateOfBirth;
        Gender = gender;
        AdditionalInfo = additionalInfo;
        Address = address;
        AddressLine = addressLine;
        Weight = weight;
        Height = height;
        IdentityType = identityType;
        NationalityId = nationalityId;
        NationalityName = nationalityName;
        TitleId = titleId;
        TitleName = titleName;
    }
}
