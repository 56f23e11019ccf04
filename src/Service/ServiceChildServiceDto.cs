/*
 * Output shape of one child service of a profile: its id and a copy of its name.
 */
namespace gardenor.lims.adminpanel.Service;

public class ServiceChildServiceDto
{
    public Guid ServiceId { get; set; }

    public string ServiceName { get; set; }

    public ServiceChildServiceDto(Guid serviceId, string serviceName)
    {
        ServiceId = serviceId;
        ServiceName = serviceName;
    }
}
