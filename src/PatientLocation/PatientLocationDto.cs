/*
 * Read model with the location's id and name, set through the constructor.
 */
namespace gardenor.lims.adminpanel.PatientLocation;

public class PatientLocationDto : EntityDto<Guid>
{
    public string Name { get; set; }

    public PatientLocationDto(Guid id, string name)
    {
        Id = id;
        Name = name;
    }
}
