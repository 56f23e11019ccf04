/*
 * Maps the tenant's registration settings between their stored text and the typed
 * RegistrationSettingsDto, behind the Adminpanel.RegistrationSettings policy. GetAsync reads
 * thirteen keys one at a time and converts each with a TryParse call, so missing or malformed
 * values become defaults instead of exceptions. UpdateAsync writes the same thirteen keys back
 * with ToString, the form those parsers read on the next call.
 */
using gardenor.lims.adminpanel.Enums;
using Microsoft.AspNetCore.Authorization;
using System;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Settings;
using Volo.Abp.SettingManagement;

namespace gardenor.lims.adminpanel.Settings.Registration
{
    [Authorize("Adminpanel.RegistrationSettings")]
    public class RegistrationSettingsAppService : adminpanelAppService, IRegistrationSettingsAppService, ITransientDependency
    {
        private readonly ISettingManager SettingManager;

        public RegistrationSettingsAppService(ISettingManager settingManager)
        {
            SettingManager = settingManager;
        }

        public async Task<RegistrationSettingsDto> GetAsync()
        {
            // bool.TryParse accepts "True" or "False" in any letter case, matching what
            // bool.ToString writes in UpdateAsync; a null or unreadable value gives false, so an
            // unset tenant has every Auto* flag and EditPatientData off.
            string stringAutoDirectToSampleCollection = await SettingManager.GetOrNullForCurrentTenantAsync("registration.AutoDirectToSampleCollection");
            bool.TryParse(stringAutoDirectToSampleCollection, out bool autoDirectToSampleCollection);

            string stringAutoGenerateReceipt = await SettingManager.GetOrNullForCurrentTenantAsync("registration.AutoGenerateReceipt");
            bool.TryParse(stringAutoGenerateReceipt, out bool autoGenerateReceipt);

            string stringAutoGenerateInvoice = await SettingManager.GetOrNullForCurrentTenantAsync("registration.AutoGenerateInvoice");
            bool.TryParse(stringAutoGenerateInvoice, out bool autoGenerateInvoice);

            string stringAutoGenerateSampleRS = await SettingManager.GetOrNullForCurrentTenantAsync("registration.AutoGenerateSampleRS");
            bool.TryParse(stringAutoGenerateSampleRS, out bool autoGenerateSampleRS);

            string stringAutoGenerateBarcode = await SettingManager.GetOrNullForCurrentTenantAsync("registration.AutoGenerateBarcode");
            bool.TryParse(stringAutoGenerateBarcode, out bool autoGenerateBarcode);

            string stringMinimumPaidPercentage = await SettingManager.GetOrNullForCurrentTenantAsync("registration.MinimumPaidPercentage");
            // This parse and the ToString in UpdateAsync both use the current culture, so the
            // stored text depends on it; a null or unparsable value gives 0m.
            decimal.TryParse(stringMinimumPaidPercentage, out decimal minimumPaidPercentage);

            string stringInsuranceProviderDefault = await SettingManager.GetOrNullForCurrentTenantAsync("registration.InsuranceProviderDefault");
            // Unset or malformed ids come back as Guid.Empty rather than null; CoveragePlanDefault
            // below behaves the same way.
            Guid.TryParse(stringInsuranceProviderDefault, out Guid insuranceProviderDefault);

            string stringCoveragePlanDefault = await SettingManager.GetOrNullForCurrentTenantAsync("registration.CoveragePlanDefault");
            Guid.TryParse(stringCoveragePlanDefault, out Guid coveragePlanDefault);

            string stringEditPatientData = await SettingManager.GetOrNullForCurrentTenantAsync("registration.EditPatientData");
            bool.TryParse(stringEditPatientData, out bool editPatientData);

            string stringDefaultPaymentMethod = await SettingManager.GetOrNullForCurrentTenantAsync("registration.DefaultPaymentMethod");
            // Only the text of a whole number from 0 to 255 survives; anything else, such as "300"
            // or a missing value, becomes 0.
            byte.TryParse(stringDefaultPaymentMethod, out byte defaultPaymentMethod);

            string stringPatientSearchCriteria = await SettingManager.GetOrNullForCurrentTenantAsync("registration.DefaultPatientSearchCriteria");
            // Enum.TryParse accepts a member name or numeric text, and numeric text parses even
            // when it matches no defined member; on failure the result is the enum's zero value,
            // not a chosen fallback as with the date format below.
            Enum.TryParse(stringPatientSearchCriteria, out PatientSearchCriteria patientSearchCriteria);
            // get date formate 
            var dateFormatString = await SettingManager.GetOrNullForCurrentTenantAsync("registration.DefaultDateOfBirthFormat");
            // A missing or unreadable format has an explicit fallback, so an unset tenant reads
            // DDMMYYYY.
            if (!Enum.TryParse(dateFormatString, out DateFormatEnum dateFormatEnum))
            {
                dateFormatEnum = DateFormatEnum.DDMMYYYY;
            }
            // PaidAmountFieldDefault is passed through unconverted in both directions, so it is
            // null here when never set.
            return new RegistrationSettingsDto
            {
                DefaultDateOfBirthFormat = dateFormatEnum,
                PaidAmountFieldDefault = await SettingManager.GetOrNullForCurrentTenantAsync("registration.PaidAmountFieldDefault"),
                AutoDirectToSampleCollection = autoDirectToSampleCollection,
                AutoGenerateReceipt = autoGenerateReceipt,
                AutoGenerateBarcode = autoGenerateBarcode,
                AutoGenerateInvoice = autoGenerateInvoice,
                AutoGenerateSampleRS = autoGenerateSampleRS,
                MinimumPaidPercentage = minimumPaidPercentage,
                InsuranceProviderDefault = insuranceProviderDefault,
                CoveragePlanDefault = coveragePlanDefault,
                EditPatientData = editPatientData,
                DefaultPatientSearchCriteria = patientSearchCriteria,
                DefaultPaymentMethod = defaultPaymentMethod
            };
        }

        /// <summary>
        /// Each key is written by its own awaited call in the order shown; the key strings must
        /// match those read in GetAsync, or the values written here are never read back.
        /// </summary>
        public async Task UpdateAsync(RegistrationSettingsDto input)
        {
            // Enum ToString writes the member name, such as "DDMMYYYY", which Enum.TryParse in
            // GetAsync turns back into the same value.
            await SettingManager.SetForCurrentTenantAsync("registration.DefaultDateOfBirthFormat", input.DefaultDateOfBirthFormat.ToString());

            await SettingManager.SetForCurrentTenantAsync("registration.AutoDirectToSampleCollection", input.AutoDirectToSampleCollection.ToString());
            await SettingManager.SetForCurrentTenantAsync("registration.AutoGenerateReceipt", input.AutoGenerateReceipt.ToString());
            await SettingManager.SetForCurrentTenantAsync("registration.AutoGenerateInvoice", input.AutoGenerateInvoice.ToString());
            await SettingManager.SetForCurrentTenantAsync("registration.AutoGenerateSampleRS", input.AutoGenerateSampleRS.ToString());
            await SettingManager.SetForCurrentTenantAsync("registration.AutoGenerateBarcode", input.AutoGenerateBarcode.ToString());
            await SettingManager.SetForCurrentTenantAsync("registration.PaidAmountFieldDefault", input.PaidAmountFieldDefault);
            await SettingManager.SetForCurrentTenantAsync("registration.MinimumPaidPercentage", input.MinimumPaidPercentage.ToString());

            await SettingManager.SetForCurrentTenantAsync("registration.InsuranceProviderDefault", input.InsuranceProviderDefault.ToString());
            await SettingManager.SetForCurrentTenantAsync("registration.CoveragePlanDefault", input.CoveragePlanDefault.ToString());
            await SettingManager.SetForCurrentTenantAsync("registration.EditPatientData", input.EditPatientData.ToString());

            await SettingManager.SetForCurrentTenantAsync("registration.DefaultPatientSearchCriteria", input.DefaultPatientSearchCriteria.ToString());
            await SettingManager.SetForCurrentTenantAsync("registration.DefaultPaymentMethod", input.DefaultPaymentMethod.ToString());
        }
    }
}
