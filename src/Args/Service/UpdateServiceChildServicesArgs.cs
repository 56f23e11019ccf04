/*
 * One child service entry of an updated service: its id and name.
 */
namespace gardenor.lims.adminpanel.Args.Service;

public class UpdateServiceChildServicesArgs
{
    public Guid ServiceId { get; set; }

    public string ServiceName { get; set; }
}
