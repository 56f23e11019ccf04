/*
 * Input for creating or renaming a provider category: only its name.
 */
namespace gardenor.lims.adminpanel.ProviderCategory;

public class CreateUpdateProviderCategoryDto
{
    public string Name { get; set; }
}
