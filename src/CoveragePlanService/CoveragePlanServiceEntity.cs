/*
 * An aggregate for one service priced on one coverage plan, scoped to a tenant. Create builds it
 * from CreateCoveragePlanServiceArgs, copying the prices and flags. It also takes snapshots of the
 * plan (with its lock flag), the service and the optional main price list as value objects.
 * Afterwards the single setters change one price field at a time, and Update replaces all prices
 * and flags together. UpdateCoveragePlan, UpdateService and SetMainPriceListName refresh the
 * snapshots when their sources change. No method recomputes one price from another; each stores
 * the value it is given.
 */
using gardenor.lims.adminpanel.Args.CoveragePlanService;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.CoveragePlanService;

/// <summary>
/// A service's price on a coverage plan: the service price split into the part the plan covers and
/// the part the patient pays. MainPriceList is the price list the price came from, if any.
/// </summary>
public class CoveragePlanServiceEntity : AggregateRoot<Guid>, IMultiTenant
{
    /// <summary>
    /// Create does not assign this.
    /// </summary>
    public Guid? TenantId { get; private set; }

    public decimal ServicePrice { get; private set; }

    public decimal InsuranceCoveragePercentage { get; private set; }

    public decimal PatientPercentage { get; private set; }

    public decimal InsuranceCoveragePrice { get; private set; }

    public decimal PatientPrice { get; private set; }

    public decimal RefundablePercentage { get; private set; }

    public bool Taxable { get; private set; }

    public bool Discountable { get; private set; }

    public bool PreAuthorization { get; private set; }

    public bool Refundable { get; private set; }

    public CoveragePlanValueObject CoveragePlan { get; private set; }

    public CoveragePlanServiceValueObject Service { get; private set; }

    public CoveragePlanMainPriceListValueObject? MainPriceList { get; private set; }

    /// <summary>
    /// Left empty so stored rows can be materialized without args.
    /// </summary>
    private CoveragePlanServiceEntity()
    {
    }

    /// <summary>
    /// base(args.Id) keeps the id the caller chose instead of generating one.
    /// </summary>
    private CoveragePlanServiceEntity(CreateCoveragePlanServiceArgs args) : base(args.Id)
    {
        ServicePrice = args.ServicePrice;
        InsuranceCoveragePercentage = args.InsuranceCoveragePercentage;
        PatientPercentage = args.PatientPercentage;
        InsuranceCoveragePrice = args.InsuranceCoveragePrice;
        PatientPrice = args.PatientPrice;
        RefundablePercentage = args.RefundablePercentage;
        Taxable = args.Taxable;
        Discountable = args.Discountable;
        PreAuthorization = args.PreAuthorization;
        Refundable = args.Refundable;
        CoveragePlan = new CoveragePlanValueObject(args.CoveragePlan.Id, args.CoveragePlan.Code, args.CoveragePlan.Name,
            args.CoveragePlan.LockSynchronization);
        // A null IsActive in the args makes the service active.
        Service = new CoveragePlanServiceValueObject(args.Service.ServiceId, args.Service.ServiceCode, args.Service.ServiceHisCode,
            args.Service.ServiceName, args.Service.ServiceType, args.Service.IsPrintable, args.Service.IsProfile, args.Service.IsActive ?? true);
        // With no main price list in the args, MainPriceList stays null. Otherwise its percentages
        // are copied into a new record, whose setters let them change later.
        MainPriceList = args.MainPriceList == null
            ? null
            : new CoveragePlanMainPriceListValueObject(args.MainPriceList.Id, args.MainPriceList.Code, args.MainPriceList.Name,
                args.MainPriceList.DiscountPercentage, args.MainPriceList.CoveragePercentage);
    }

    /// <summary>
    /// The only way to build an instance from outside, since both constructors are private.
    /// </summary>
    public static CoveragePlanServiceEntity Create(CreateCoveragePlanServiceArgs args) => new(args);

    /// <summary>
    /// Each setter changes one field and recomputes nothing. The insurance and patient prices keep
    /// their old values until they are set too.
    /// </summary>
    public void SetServicePrice(decimal servicePrice) => ServicePrice = servicePrice;

    public void SetInsuranceCoveragePrice(decimal insuranceCoveragePrice) => InsuranceCoveragePrice = insuranceCoveragePrice;

    public void SetPatientPrice(decimal patientPrice) => PatientPrice = patientPrice;

    public void SetPatientPercentage(decimal patientPercentage) => PatientPercentage = patientPercentage;

    public void SetInsuranceCoveragePercentage(decimal insuranceCoveragePercentage) => InsuranceCoveragePercentage = insuranceCoveragePercentage;

    /// <summary>
    /// Replaces every price, percentage and flag at once; the plan, service and price list
    /// snapshots are left as they are.
    /// </summary>
    public void Update(UpdateCoveragePlanServiceArgs args)
    {
        ServicePrice = args.ServicePrice;
        InsuranceCoveragePercentage = args.InsuranceCoveragePercentage;
        InsuranceCoveragePrice = args.InsuranceCoveragePrice;
        PatientPrice = args.PatientPrice;
        PatientPercentage = args.PatientPercentage;
        RefundablePercentage = args.RefundablePercentage;
        Taxable = args.Taxable;
        Discountable = args.Discountable;
        PreAuthorization = args.PreAuthorization;
        Refundable = args.Refundable;
    }

    /// <summary>
    /// Builds a fresh plan snapshot, so the plan id can change here along with the code, name and
    /// lock flag.
    /// </summary>
    public void UpdateCoveragePlan(CreateUpdateCoveragePlanValueObjectArgs args) =>
        CoveragePlan = new CoveragePlanValueObject(args.Id, args.Code, args.Name, args.LockSynchronization);

    /// <summary>
    /// Keeps the service id and overwrites the rest. A null IsActive keeps the current value,
    /// unlike Create, where null means active.
    /// </summary>
    public void UpdateService(CreateUpdateCoveragePlanServiceValueObjectArgs args) =>
        Service = Service with
        {
            Code = args.ServiceCode,
            HISCode = args.ServiceHisCode,
            Name = args.ServiceName,
            ServiceType = args.ServiceType,
            IsPrintable = args.IsPrintable,
            IsProfile = args.IsProfile,
            IsActive = args.IsActive ?? Service.IsActive
        };

    /// <summary>
    /// Requires MainPriceList to be set, since a call without one throws. The id and both
    /// percentages carry over from the current record.
    /// </summary>
    public void SetMainPriceListName(string code, string name) => MainPriceList = MainPriceList! with { Code = code, Name = name };
}
