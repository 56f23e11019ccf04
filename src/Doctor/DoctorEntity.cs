/*
 * Aggregate root of a doctor, kept per tenant and versioned, holding login data, contact details,
 * license, address, financial settings and three lists stored inside the doctor's row. State
 * changes only through its methods. Create runs Update for every field, Update and UpdateFromGlab
 * apply a full change or one limited to GLAB's fields, and each Set, Add or Remove method changes
 * one part. Lists are replaced by new ones instead of being edited in place.
 */
using gardenor.lims.adminpanel.Args.AdditionalInfo;
using gardenor.lims.adminpanel.Args.DoctorArgs;
using gardenor.lims.adminpanel.Enums;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.Doctor;

/// <summary>
/// A referring doctor with a login (the identity user UserId in the "doctor" role). Code is the
/// doctor's code in GLAB, mostly "RD" and a number; Password is kept as the login's current one.
/// </summary>
public class DoctorEntity : AggregateRoot<Guid>, IMultiTenant, IHasEntityVersion
{
    public Guid? TenantId { get; private set; }

    /// <summary>
    /// Version counter required by IHasEntityVersion, which ABP raises when the entity changes.
    /// </summary>
    public int EntityVersion { get; private set; }

    public DateTime CreationTime { get; private set; }

    public string? Code { get; private set; }

    public string Name { get; private set; }

    public string? SurName { get; private set; }

    public Guid? UserId { get; private set; }

    public string UserName { get; private set; }

    public string Email { get; private set; }

    public string Password { get; private set; }

    public string? PhoneNumber { get; private set; }

    public bool IsActive { get; private set; }

    public bool LockoutEnabled { get; private set; }

    public DateTime? LastLoginDate { get; private set; }

    public string? MedicalLicenseNumber { get; private set; }

    public string? AddressLine { get; private set; }

    public DoctorAddressValueObject? Address { get; private set; }

    public FinancialDisclosureTypeEnum FinancialDisclosureType { get; private set; }

    public decimal FinancialDisclosureValue { get; private set; }

    public decimal PatientDiscount { get; private set; }

    public Guid? SignatureImage { get; private set; }

    public Guid? UserPhoto { get; private set; }

    public string? Note { get; private set; }

    /// <summary>
    /// These lists are stored as JSON columns of the doctor row (see adminpanelDbContext), so each
    /// one is read and written whole.
    /// </summary>
    public List<DoctorSpecialtyValueObject> Specialties { get; private set; } = new();

    public List<DoctorGlabUserValueObject> GlabUsers { get; private set; } = new();

    public List<DoctorAdditionalInfoValueObject> AdditionalInfo { get; private set; } = new();

    /// <summary>
    /// Lets EF Core build a doctor from a stored row without args.
    /// </summary>
    private DoctorEntity()
    {
    }

    private DoctorEntity(CreateDoctorArgs args) : base(args.Id)
    {
        // Local server time, not UTC. Update never touches CreationTime or UserId, so CreationTime
        // is set only here and UserId only here and in SetUserInfo.
        CreationTime = DateTime.Now;
        UserId = args.UserId;
        // The args go through the same Update as a later change. With no code in args, Code stays
        // null until DoctorManager.CreateAsync numbers it.
        Update(args);
    }

    public static DoctorEntity Create(CreateDoctorArgs args) => new(args);

    // A missing code, user name, e-mail or password keeps the stored one.
    public void Update(UpdateDoctorArgs args)
    {
        Code = args.Code ?? Code;
        UserName = args.UserName ?? UserName;
        Email = args.Email ?? Email;
        Password = args.Password ?? Password;
        // From here on, null overwrites the stored value, so an update that omits the surname,
        // phone number or note empties them.
        Name = args.Name;
        SurName = args.SurName;
        PhoneNumber = args.PhoneNumber;
        IsActive = args.IsActive;
        LockoutEnabled = args.LockoutEnabled;
        MedicalLicenseNumber = args.MedicalLicenseNumber;
        AddressLine = args.AddressLine;
        // Without a region the address is dropped. With one, the four names are taken from args as
        // given, not looked up.
        Address = args.RegionId.HasValue
            ? new DoctorAddressValueObject(args.RegionId.Value, args.RegionName, args.CityName, args.StateName, args.CountryName)
            : null;
        FinancialDisclosureType = args.FinancialDisclosureType;
        FinancialDisclosureValue = args.FinancialDisclosureValue;
        PatientDiscount = args.PatientDiscount;
        SignatureImage = args.SignatureImage;
        UserPhoto = args.UserPhoto;
        Note = args.Note;
    }

    // GLAB keeps only a doctor's name, password, note and mobile number.
    public void UpdateFromGlab(string? name, string? password, string? note, string? phoneNumber)
    {
        Name = name ?? Name;
        Password = password ?? Password;
        // Unlike name, password and phone, a null note clears the stored one.
        Note = note;
        PhoneNumber = phoneNumber ?? PhoneNumber;
    }

    public void SetUserInfo(Guid userId, string userName, string email)
    {
        UserId = userId;
        UserName = userName;
        Email = email;
    }

    public void SetCode(string code) => Code = code;

    public void SetIsActive(bool isActive) => IsActive = isActive;

    public void SetLastLoginDate(DateTime loginDate) => LastLoginDate = loginDate;

    /// <summary>
    /// Expects Address to be set. DoctorManager.UpdateDoctorAddressAsync calls it only for doctors
    /// in the matching region, and RegionId stays as it was.
    /// </summary>
    public void SetAddressNames(string regionName, string cityName, string stateName, string countryName) =>
        Address = Address! with { RegionName = regionName, CityName = cityName, StateName = stateName, CountryName = countryName };

    // Each of the following replaces the doctor's list with the given one.
    public void AddDoctorGlabUsersList(List<DoctorGlabUserValueObject> glabUsers) => GlabUsers = glabUsers;

    public void AddDoctorSpecialtiesList(List<DoctorSpecialtyValueObject> specialties) => Specialties = specialties;

    /// <summary>
    /// Each new field gets this doctor's Id as DoctorId; an empty list clears all fields.
    /// </summary>
    public void SetAdditionalInfo(List<AdditionalInfoValueObjectArgs> additionalInfo) =>
        AdditionalInfo = additionalInfo.Select(a => new DoctorAdditionalInfoValueObject(Id, a.AdditionalInfoTypeId, a.AdditionalInfoTypeName,
            a.AdditionalInfoValue, a.ValidationRegex, a.Obligatoriness)).ToList();

    public void RemoveDoctorGlabUsers() => GlabUsers = new();

    public void RemoveDoctorSpecialties() => Specialties = new();

    public void RemoveAdditionalInfo() => AdditionalInfo = new();

    // The doctor's fields of the type take its new name, rule and obligatoriness.
    public void UpdateAdditionalInfoType(UpdateAdditionalInfoValueObjectArgs args) =>
        AdditionalInfo = AdditionalInfo.Select(a => a.AdditionalInfoTypeId != args.AdditionalInfoTypeId ? a : a with
        {
            AdditionalInfoTypeName = args.AdditionalInfoTypeName,
            ValidationRegex = args.ValidationRegex,
            Obligatoriness = args.Obligatoriness
        }).ToList();
}
