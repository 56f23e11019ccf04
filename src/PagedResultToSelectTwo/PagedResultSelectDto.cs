namespace gardenor.lims.adminpanel.PagedResultToSelectTwo;

/// <summary>
/// A page of select2 options with the total count.
/// </summary>
public class PagedResultSelectDto<T>
{
    public List<T> Results { get; set; } = new();

    public int TotalCount { get; set; }

    public PagedResultSelectDto()
    {
    }

    public PagedResultSelectDto(int totalCount, List<T> results)
    {
        TotalCount = totalCount;
        Results = results;
    }
}
