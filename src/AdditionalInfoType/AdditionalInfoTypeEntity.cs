/*
 * Aggregate root for an additional info type. Every setter and both constructors are private, so
 * code outside the class can build one only through Create and change it only through Update.
 * Create and Update copy the same name, pattern and seven obligatoriness values from their args
 * objects, so adding or removing a value means changing both. Additional info fields hold their
 * own copy of the type, and Update leaves those copies untouched.
 */
using gardenor.lims.adminpanel.Args.AdditionalInfoType;
using gardenor.lims.adminpanel.Enums;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.AdditionalInfoType;

/// <summary>
/// A kind of extra field that records can carry, with the pattern its values must match and how
/// far it must be filled in on each kind of record.
/// </summary>
public class AdditionalInfoTypeEntity : AggregateRoot<Guid>, IMultiTenant, IHasEntityVersion
{
    /// <summary>
    /// Neither Create nor Update assigns it; as an IMultiTenant property it is left to the
    /// framework.
    /// </summary>
    public Guid? TenantId { get; private set; }

    /// <summary>
    /// Never set in this class; as an IHasEntityVersion property it is left to the framework.
    /// </summary>
    public int EntityVersion { get; private set; }

    public string Name { get; private set; }

    public string? ValidationRegex { get; private set; }

    public ObligatorinessEnum UserObligatoriness { get; private set; }

    public ObligatorinessEnum PatientObligatoriness { get; private set; }

    public ObligatorinessEnum DoctorObligatoriness { get; private set; }

    public ObligatorinessEnum PhlebotomistObligatoriness { get; private set; }

    public ObligatorinessEnum BranchObligatoriness { get; private set; }

    public ObligatorinessEnum RegistrationObligatoriness { get; private set; }

    public ObligatorinessEnum InsuranceProviderObligatoriness { get; private set; }

    /// <summary>
    /// Private and parameterless, so only reflection-based creation reaches it, and it sets
    /// nothing.
    /// </summary>
    private AdditionalInfoTypeEntity()
    {
    }

    /// <summary>
    /// Passes args.Id to the base entity as given; nothing here replaces an empty value.
    /// </summary>
    private AdditionalInfoTypeEntity(CreateAdditionalInfoTypeArgs args) : base(args.Id)
    {
        Name = args.Name;
        ValidationRegex = args.ValidationRegex;
        UserObligatoriness = args.UserObligatoriness;
        PatientObligatoriness = args.PatientObligatoriness;
        DoctorObligatoriness = args.DoctorObligatoriness;
        PhlebotomistObligatoriness = args.PhlebotomistObligatoriness;
        BranchObligatoriness = args.BranchObligatoriness;
        RegistrationObligatoriness = args.RegistrationObligatoriness;
        InsuranceProviderObligatoriness = args.InsuranceProviderObligatoriness;
    }

    public static AdditionalInfoTypeEntity Create(CreateAdditionalInfoTypeArgs args) => new(args);

    /// <summary>
    /// Overwrites all nine values at once, so callers must send the current value of anything they
    /// do not mean to change. The id and tenant stay as they are.
    /// </summary>
    public void Update(UpdateAdditionalInfoTypeArgs args)
    {
        Name = args.Name;
        ValidationRegex = args.ValidationRegex;
        UserObligatoriness = args.UserObligatoriness;
        PatientObligatoriness = args.PatientObligatoriness;
        DoctorObligatoriness = args.DoctorObligatoriness;
        PhlebotomistObligatoriness = args.PhlebotomistObligatoriness;
        BranchObligatoriness = args.BranchObligatoriness;
        RegistrationObligatoriness = args.RegistrationObligatoriness;
        InsuranceProviderObligatoriness = args.InsuranceProviderObligatoriness;
    }
}
