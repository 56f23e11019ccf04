using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Service;

public class CreateUpdateServiceDto
{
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

    // Set when the change comes from the pathology module, so it is not announced back to it.
    public bool FromPathology { get; set; }

    public List<CreateUpdateServiceQuestionsDto>? Questions { get; set; }

    public List<CreateUpdateServiceChildServiceDto>? ChildServices { get; set; }
}
