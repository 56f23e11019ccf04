/*
 * Read model with the category's id and name, set through the constructor.
 */
namespace gardenor.lims.adminpanel.ProviderCategory;

public class ProviderCategoryDto : EntityDto<Guid>
{
    public string Name { get; set; }

    public ProviderCategoryDto(Guid id, string name)
    {
        Id = id;
        Name = name;
    }
}
