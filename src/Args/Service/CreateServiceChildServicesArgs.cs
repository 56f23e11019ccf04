/*
 * One child service entry of a new service: its id and name.
 */
namespace gardenor.lims.adminpanel.Args.Service;

public class CreateServiceChildServicesArgs
{
    public Guid ServiceId { get; set; }

    public string ServiceName { get; set; }
}
