/*
 * Models a patient as a multi-tenant aggregate that changes only through its methods. Create
 * stamps the creation time and GLAB id, then reuses Update for every other field, so creation and
 * update share one assignment path. Address, identity type, nationality, title and additional info
 * are immutable records. The Set...Name methods replace them with renamed copies, and the Remove
 * methods clear them.
 */
using gardenor.lims.adminpanel.Args.AdditionalInfo;
using gardenor.lims.adminpanel.Args.PatientArgs;
using gardenor.lims.adminpanel.Enums;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.Patient;

/// <summary>
/// A patient; LisPatientId is GLAB's id of a patient that came from GLAB. The title, nationality
/// and identity type are copies that follow their renames and deletions.
/// </summary>
public class PatientEntity : AggregateRoot<Guid>, IMultiTenant, IHasEntityVersion
{
    public Guid? TenantId { get; private set; }

    public int EntityVersion { get; private set; }

    public DateTime CreationTime { get; private set; }

    public int? LisPatientId { get; private set; }

    public string Code { get; private set; }

    public string GivenName { get; private set; }

    public string? MiddleName { get; private set; }

    public string? LastName { get; private set; }

    public DateTime DateOfBirth { get; private set; }

    public GenderEnum Gender { get; private set; }

    public Guid? UserId { get; private set; }

    public string UserName { get; private set; }

    public string Email { get; private set; }

    public string Password { get; private set; }

    public string PhoneNumber { get; private set; }

    public bool IsActive { get; private set; }

    public bool LockoutEnabled { get; private set; }

    public DateTime? LastLoginDate { get; private set; }

    public Guid? SignatureImage { get; private set; }

    public Guid? UserPhoto { get; private set; }

    public string? BloodGroup { get; private set; }

    public decimal Height { get; private set; }

    public decimal Weight { get; private set; }

    public string? InsuranceNumber { get; private set; }

    public string? AddressLine { get; private set; }

    public PatientAddressValueObject? Address { get; private set; }

    public PatientIdentityTypeValueObject? IdentityType { get; private set; }

    public PatientNationalityValueObject? Nationality { get; private set; }

    public PatientTitleValueObject? Title { get; private set; }

    public List<PatientAdditionalInfoValueObject> AdditionalInfo { get; private set; } = new();

    private PatientEntity()
    {
    }

    private PatientEntity(CreatePatientArgs args) : base(args.Id)
    {
        // CreationTime is local server time from DateTime.Now, not UTC, and only this constructor
        // sets it.
        CreationTime = DateTime.Now;
        // Update never touches LisPatientId, so it is fixed at creation.
        LisPatientId = args.LisPatientId;
        // On a new entity, a null field in args stays at its default: null for references and 0
        // for Height and Weight.
        Update(args);
    }

    public static PatientEntity Create(CreatePatientArgs args) => new(args);

    // A null value keeps what is stored.
    public void Update(UpdatePatientArgs args)
    {
        Code = args.Code ?? Code;
        GivenName = args.GivenName ?? GivenName;
        MiddleName = args.MiddleName ?? MiddleName;
        LastName = args.LastName ?? LastName;
        // DateOfBirth, Gender, IsActive and LockoutEnabled are non-nullable in the args and always
        // overwritten, so an update cannot leave them unchanged by passing null.
        DateOfBirth = args.DateOfBirth;
        Gender = args.Gender;
        UserName = args.UserName ?? UserName;
        Email = args.Email ?? Email;
        Password = args.Password ?? Password;
        PhoneNumber = args.PhoneNumber ?? PhoneNumber;
        IsActive = args.IsActive;
        LockoutEnabled = args.LockoutEnabled;
        SignatureImage = args.SignatureImage ?? SignatureImage;
        UserPhoto = args.UserPhoto ?? UserPhoto;
        BloodGroup = args.BloodGroup ?? BloodGroup;
        Height = args.Height ?? Height;
        Weight = args.Weight ?? Weight;
        InsuranceNumber = args.InsuranceNumber ?? InsuranceNumber;
        AddressLine = args.AddressLine ?? AddressLine;
        // The whole address is replaced only when RegionId is set, and the four names are then
        // taken as given, nulls included. Without RegionId, the stored address stays even if names
        // are passed.
        Address = args.RegionId.HasValue
            ? new PatientAddressValueObject(args.RegionId.Value, args.RegionName, args.CityName, args.StateName, args.CountryName)
            : Address;
        // Identity type, nationality and title follow the same rule: a set id replaces the whole
        // record and a null id keeps it. Update can therefore change them but never clear them;
        // only the Remove methods do.
        IdentityType = args.IdentityTypeId.HasValue
            ? new PatientIdentityTypeValueObject(args.IdentityTypeId.Value, args.IdentityTypeName, args.IdentityTypeValue)
            : IdentityType;
        Nationality = args.NationalityId.HasValue ? new PatientNationalityValueObject(args.NationalityId.Value, args.NationalityName) : Nationality;
        Title = args.TitleId.HasValue ? new PatientTitleValueObject(args.TitleId.Value, args.TitleName) : Title;
    }

    public void SetLastLoginDate(DateTime loginDate) => LastLoginDate = loginDate;

    public void SetAddressNames(string regionName, string cityName, string stateName, string countryName) =>
        Address = Address! with { RegionName = regionName, CityName = cityName, StateName = stateName, CountryName = countryName };

    /// <summary>
    /// This rename, like those for nationality and title, needs the record to be present. The
    /// Remove methods work whether or not it is.
    /// </summary>
    public void SetIdentityTypeName(string name) => IdentityType = IdentityType! with { IdentityTypeName = name };

    public void RemoveIdentityType() => IdentityType = null;

    public void SetNationalityName(string name) => Nationality = Nationality! with { NationalityName = name };

    public void RemoveNationality() => Nationality = null;

    public void SetTitleName(string name) => Title = Title! with { TitleName = name };

    public void RemoveTitle() => Title = null;

    // The patient's fields of the type take its new name, rule and obligatoriness.
    public void UpdateAdditionalInfoType(UpdateAdditionalInfoValueObjectArgs args) =>
        AdditionalInfo = AdditionalInfo.Select(a => a.AdditionalInfoTypeId != args.AdditionalInfoTypeId ? a : a with
        {
            AdditionalInfoTypeName = args.AdditionalInfoTypeName,
            ValidationRegex = args.ValidationRegex,
            Obligatoriness = args.Obligatoriness
        }).ToList();
}
