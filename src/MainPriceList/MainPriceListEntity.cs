/*
 * Holds a main price list's identity, descriptive fields, active flag and an embedded log, with
 * every property settable only through its own methods. Create builds a list from
 * CreateMainPriceListArgs, and the log starts empty. After that, Update changes only the name and
 * note, SetActiveStatus sets the flag and AddLog appends entries, so the code stays as it was
 * created.
 */
using gardenor.lims.adminpanel.Args.MainPriceList;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.MainPriceList;

/// <summary>
/// A main price list: the list prices of services, from which coverage plans take their prices.
/// </summary>
public class MainPriceListEntity : AggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; private set; }

    public string Code { get; private set; }

    public string Name { get; private set; }

    public string Note { get; private set; }

    public bool ActiveStatus { get; private set; }

    public List<MainPriceListLogValueObject> MainPriceListLogs { get; private set; } = new();

    /// <summary>
    /// The persistence layer uses this parameterless constructor to materialize stored lists.
    /// </summary>
    private MainPriceListEntity()
    {
    }

    private MainPriceListEntity(CreateMainPriceListArgs args) : base(args.Id)
    {
        Code = args.Code;
        Name = args.Name;
        Note = args.Note;
        ActiveStatus = args.ActiveStatus;
    }

    /// <summary>
    /// The new list takes its Id from the args.
    /// </summary>
    public static MainPriceListEntity Create(CreateMainPriceListArgs args) => new(args);

    public void Update(string name, string note)
    {
        Name = name;
        Note = note;
    }

    public void SetActiveStatus(bool activeStatus) => ActiveStatus = activeStatus;

    public void AddLog(MainPriceListLogValueObject log) => MainPriceListLogs.Add(log);
}
