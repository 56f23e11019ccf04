/*
 * Extension methods that copy a provider category entity into either its read DTO, which carries
 * Id and Name, or the create/update DTO, which carries only Name.
 */
namespace gardenor.lims.adminpanel.ProviderCategory;

public static class ProviderCategoryMapper
{
    public static ProviderCategoryDto ToProviderCategoryDto(this ProviderCategoryEntity source)
    {
        return new ProviderCategoryDto(source.Id, source.Name);
    }
    public static CreateUpdateProviderCategoryDto ToCreateUpdateProviderCategoryDto(this ProviderCategoryEntity source)
    {
        return new CreateUpdateProviderCategoryDto()
        {
            Name = source.Name
        };
    }
}
