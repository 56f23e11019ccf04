/*
 * Output shape of a specialty: its id and name.
 */
namespace gardenor.lims.adminpanel.Specialty;

public class SpecialtyDto : EntityDto<Guid>
{
    public string Name { get; set; }

    public SpecialtyDto(Guid id, string name)
    {
        Id = id;
        Name = name;
    }
}
