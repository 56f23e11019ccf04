namespace gardenor.lims.adminpanel.Enums;

/// <summary>
/// How an insurance provider pays for its patients' services.
/// </summary>
public enum PaymentTypeEnum
{
    Cash = 1,
    MasterPayerSubsidization = 2
}
