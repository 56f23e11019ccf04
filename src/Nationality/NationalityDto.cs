/*
 * Carries a nationality's id and name out to callers, both set by the constructor.
 */
namespace gardenor.lims.adminpanel.Nationality;

public class NationalityDto : EntityDto<Guid>
{
    public string Name { get; set; }

    public NationalityDto(Guid id, string name)
    {
        Id = id;
        Name = name;
    }
}
