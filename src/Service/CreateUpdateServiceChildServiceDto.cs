/*
 * Input for one child service of a profile: its id and a copy of its name.
 */
namespace gardenor.lims.adminpanel.Service;

public class CreateUpdateServiceChildServiceDto
{
    public Guid ServiceId { get; set; }

    public string ServiceName { get; set; }
}
