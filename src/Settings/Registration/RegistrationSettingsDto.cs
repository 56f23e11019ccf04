/*
 * Registration defaults: date-of-birth format, patient search criteria, payment defaults, and
 * switches for which steps run automatically.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Settings.Registration;

public class RegistrationSettingsDto
{
    public DateFormatEnum DefaultDateOfBirthFormat { get; set; }

    /// <summary>
    /// The only nullable member. The rest are value types, so an unset field reads as its type's
    /// default, such as false or zero.
    /// </summary>
    public string? PaidAmountFieldDefault { get; set; }

    public bool AutoDirectToSampleCollection { get; set; }

    public bool AutoGenerateReceipt { get; set; }

    public bool AutoGenerateBarcode { get; set; }

    public bool AutoGenerateInvoice { get; set; }

    public bool AutoGenerateSampleRS { get; set; }

    public bool EditPatientData { get; set; }

    public decimal MinimumPaidPercentage { get; set; }

    public Guid InsuranceProviderDefault { get; set; }

    public Guid CoveragePlanDefault { get; set; }

    public PatientSearchCriteria DefaultPatientSearchCriteria { get; set; }

    public byte DefaultPaymentMethod { get; set; }
}
