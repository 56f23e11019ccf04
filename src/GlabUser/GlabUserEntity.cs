/*
 * Stores a staff user and the only ways to change it: every field has a private setter, so values
 * come in through Create, Update and the Set methods, which GlabUserManager calls before saving
 * through the repository. Branch roles and additional info are lists of records held in the user,
 * and each change replaces the whole list instead of editing it in place. Update keeps the stored
 * password when none is passed.
 */
using gardenor.lims.adminpanel.Args.AdditionalInfo;
using static gardenor.lims.adminpanel.Args.GlabUserArgs;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.GlabUser;

/// <summary>
/// A staff user of the lab, kept in GLAB too, with the identity user UserId as login. Code is the
/// user's GLAB code with a "U" before it; Attachments are file management record ids.
/// </summary>
public class GlabUserEntity : AggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; private set; }

    public DateTime CreationTime { get; private set; }

    public Guid UserId { get; private set; }

    public string Code { get; private set; }

    public string UserName { get; private set; }

    public string Email { get; private set; }

    public string? Password { get; private set; }

    public string? PhoneNumber { get; private set; }

    public string? GivenName { get; private set; }

    public string? MiddleName { get; private set; }

    public string? LastName { get; private set; }

    public bool IsActive { get; private set; }

    public bool LockoutEnabled { get; private set; }

    public Guid? UserPhoto { get; private set; }

    public Guid? SignatureImage { get; private set; }

    public List<string> Attachments { get; private set; } = new();

    public string? EmployeeID { get; private set; }

    public DateTime? EmploymentDate { get; private set; }

    public string? IdentityNumber { get; private set; }

    public DateTime? LastLoginDate { get; private set; }

    public List<GlabUserBranchAuthorityRoleValueObject> UserBranchRoles { get; private set; } = new();

    public List<GlabUserAdditionalInfoValueObject> AdditionalInfo { get; private set; } = new();

    /// <summary>
    /// Parameterless constructor for Entity Framework Core to build the entity from a row.
    /// </summary>
    private GlabUserEntity()
    {
    }

    private GlabUserEntity(CreateGlabUserArgs args) : base(args.Id)
    {
        // Local time; the creation time is set here and not changed afterwards.
        CreationTime = DateTime.Now;
        UserId = args.UserId;
        // May be blank; GlabUserManager.CreateAsync then gives the user the next number as its
        // code.
        Code = args.Code;
        UserName = args.UserName;
        Email = args.Email;
        Password = args.Password;
        PhoneNumber = args.PhoneNumber;
        GivenName = args.GivenName;
        MiddleName = args.MiddleName;
        LastName = args.LastName;
        IsActive = args.IsActive;
        LockoutEnabled = args.LockoutEnabled;
        UserPhoto = args.UserPhoto;
        SignatureImage = args.SignatureImage;
        // A null list from args becomes an empty one, so Attachments is not null after creation.
        Attachments = args.Attachments ?? new();
        EmployeeID = args.EmployeeID;
        EmploymentDate = args.EmploymentDate;
        IdentityNumber = args.IdentityNumber;
    }

    public static GlabUserEntity Create(CreateGlabUserArgs args) => new(args);

    // The code changes through SetCode only.
    public void Update(UpdateGlabUserArgs args)
    {
        UserName = args.UserName;
        Email = args.Email;
        // A null password keeps the stored one, so updates that leave the password out do not
        // clear it.
        Password = args.Password ?? Password;
        PhoneNumber = args.PhoneNumber;
        GivenName = args.GivenName;
        MiddleName = args.MiddleName;
        LastName = args.LastName;
        IsActive = args.IsActive;
        LockoutEnabled = args.LockoutEnabled;
        UserPhoto = args.UserPhoto;
        SignatureImage = args.SignatureImage;
        // The list reference is replaced, not edited, so a list read before Update still holds the
        // old ids; GlabUserManager.UpdateAsync compares that old list with the new one to find
        // changed attachments.
        Attachments = args.Attachments ?? new();
        EmployeeID = args.EmployeeID;
        EmploymentDate = args.EmploymentDate;
        IdentityNumber = args.IdentityNumber;
    }

    public void SetCode(string code) => Code = code;

    public void SetPassword(string password) => Password = password;

    /// <summary>
    /// Only set here; LastLoginDate stays null until the first call.
    /// </summary>
    public void SetLastLoginDate(DateTime lastLoginDate) => LastLoginDate = lastLoginDate;

    public void Activate() => IsActive = true;

    public void Deactivate() => IsActive = false;

    // The list replaces the user's branch roles.
    public void AddUserBranchAuthorityRoleList(List<GlabUserBranchAuthorityRoleValueObject> userBranchRoles) =>
        UserBranchRoles = userBranchRoles;

    /// <summary>
    /// Replaces all fields with copies from args, each tied to this user's Id, so a field left out
    /// of args is dropped and an empty list clears them.
    /// </summary>
    public void SetAdditionalInfo(List<AdditionalInfoValueObjectArgs> additionalInfo) =>
        AdditionalInfo = additionalInfo.Select(a => new GlabUserAdditionalInfoValueObject(Id, a.AdditionalInfoTypeId, a.AdditionalInfoTypeName,
            a.AdditionalInfoValue, a.ValidationRegex, a.Obligatoriness)).ToList();

    /// <summary>
    /// Clears the fields in memory only; saving is up to the caller.
    /// </summary>
    public void RemoveAdditionalInfo() => AdditionalInfo = new();

    // The fields of the changed type take its new name, pattern and obligatoriness.
    public void UpdateAdditionalInfoType(UpdateAdditionalInfoValueObjectArgs args) =>
        AdditionalInfo = AdditionalInfo.Select(a => a.AdditionalInfoTypeId != args.AdditionalInfoTypeId ? a : a with
        {
            AdditionalInfoTypeName = args.AdditionalInfoTypeName,
            ValidationRegex = args.ValidationRegex,
            Obligatoriness = args.Obligatoriness
        }).ToList();
}
