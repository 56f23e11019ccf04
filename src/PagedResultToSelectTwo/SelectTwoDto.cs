namespace gardenor.lims.adminpanel.PagedResultToSelectTwo;

/// <summary>
/// One option of a select2 dropdown.
/// </summary>
public class SelectTwoDto<TKey>
{
    public TKey Id { get; set; }

    public string Text { get; set; }

    public SelectTwoDto()
    {
    }

    public SelectTwoDto(TKey id)
    {
        Id = id;
    }
}
