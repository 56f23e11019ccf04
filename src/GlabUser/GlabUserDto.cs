/*
 * Returns a staff user: the GlabUserEntity fields, with its branch roles and additional info
 * turned into their DTOs. The constructor takes every value in declaration order and sets it
 * unchanged.
 */
using gardenor.lims.adminpanel.GlabUser.Dtos;

namespace gardenor.lims.adminpanel.GlabUser;

public class GlabUserDto : EntityDto<Guid>
{
    public Guid UserId { get; set; }

    public string UserName { get; set; }

    public string Email { get; set; }

    public bool IsActive { get; set; }

    public string? GivenName { get; set; }

    public string? MiddleName { get; set; }

    public string? LastName { get; set; }

    public string? PhoneNumber { get; set; }

    public Guid? SignatureImage { get; set; }

    public Guid? UserPhoto { get; set; }

    /// <summary>
    /// File management record ids of the user's attachments.
    /// </summary>
    public List<string> Attachments { get; set; }

    public string? EmployeeID { get; set; }

    public string? IdentityNumber { get; set; }

    public DateTime? EmploymentDate { get; set; }

    public bool LockoutEnabled { get; set; }

    /// <summary>
    /// Local time of creation, taken from DateTime.Now in the entity.
    /// </summary>
    public DateTime CreationTime { get; set; }

    /// <summary>
    /// Null until a login date has been recorded through the manager's UpdateLastLoginDateAsync.
    /// </summary>
    public DateTime? LastLoginDate { get; set; }

    /// <summary>
    /// The staff user's stored copy of the password that is kept for GLAB; null when none is set.
    /// </summary>
    public string? Password { get; set; }

    public List<GlabUserBranchRoleDto> UserBranchRoles { get; set; }

    /// <summary>
    /// Each entry repeats the field type's name, pattern and obligatoriness beside the value.
    /// </summary>
    public List<GlabUserAdditionalInfoDto> AdditionalInfo { get; set; }

    public GlabUserDto(Guid id, Guid userId, string userName, string email, bool isActive, string givenName, string middleName,
        string lastName, string phoneNumber, Guid? signatureImage, Guid? userPhoto, List<string> attachments, string employeeID,
        string identityNumber, DateTime? employmentDate, bool lockoutEnabled, DateTime creationTime, DateTime? lastLoginDate,
        string password, List<GlabUserBranchRoleDto> userBranchRoles, List<GlabUserAdditionalInfoDto> additionalInfo)
    {
        Id = id;
        UserId = userId;
        UserName = userName;
        Email = email;
        IsActive = isActive;
        GivenName = givenName;
        MiddleName = middleName;
        LastName = lastName;
        PhoneNumber = phoneNumber;
        SignatureImage = signatureImage;
        UserPhoto = userPhoto;
        Attachments = attachments;
        EmployeeID = employeeID;
        IdentityNumber = identityNumber;
        EmploymentDate = employmentDate;
        LockoutEnabled = lockoutEnabled;
        CreationTime = creationTime;
        LastLoginDate = lastLoginDate;
        Password = password;
        UserBranchRoles = userBranchRoles;
        AdditionalInfo = additionalInfo;
    }
}
