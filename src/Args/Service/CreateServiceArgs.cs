/*
 * Service creation input: id, codes, name, type, flags, and optional lists of questions and child
 * services.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Args.Service;

public class CreateServiceArgs
{
    public Guid Id { get; set; }

    public string Code { get; set; }

    public string HISCode { get; set; }

    public string Name { get; set; }

    public ServiceTypeEnum ServiceType { get; set; }

    public bool Taxable { get; set; }

    public bool Discountable { get; set; }

    public bool PreAuthorization { get; set; }

    public bool Refundable { get; set; }

    public bool IsPrintable { get; set; }

    public bool IsProfile { get; set; }

    public bool IsActive { get; set; }

    /// <summary>
    /// Both lists are nullable, so a service can be created with no questions and no child
    /// services.
    /// </summary>
    public List<CreateServiceQuestionsArgs>? Questions { get; set; }

    public List<CreateServiceChildServicesArgs>? ChildServices { get; set; }
}
