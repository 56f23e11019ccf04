/*
 * Carries a main price list out to callers with its code, name, note, active flag and log entries.
 * The constructor sets every value at once and stores the log list it is given, not a copy of it.
 */
namespace gardenor.lims.adminpanel.MainPriceList;

public class MainPriceListDto : EntityDto<Guid>
{
    public string Code { get; set; }

    public string Name { get; set; }

    public string Note { get; set; }

    public bool ActiveStatus { get; set; }

    public List<MainPriceListLogDto> MainPriceListLogs { get; set; }

    public MainPriceListDto(Guid id, string code, string name, string note, bool activeStatus, List<MainPriceListLogDto> mainPriceListLogs)
    {
        Id = id;
        Code = code;
        Name = name;
        Note = note;
        ActiveStatus = activeStatus;
        MainPriceListLogs = mainPriceListLogs;
    }
}
