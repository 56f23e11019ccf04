namespace gardenor.lims.adminpanel.Service;

/// <summary>
/// A row of the "Services" sheet of a price list export: the sheet's lookups find the id beside the
/// name, so ServiceName stays the first property.
/// </summary>
public class ExportServiceToExcelDto
{
    public string ServiceName { get; set; }

    public Guid ServiceId { get; set; }
}
