/*
 * After a currency changes, this handler reloads the currency and pushes its id, code and name to
 * the coverage plans through the coverage plan manager. Everything runs inside one unit of work. A
 * failed update is turned into a BusinessException carrying the joined error messages.
 */
using gardenor.lims.adminpanel.CoveragePlan;
using gardenor.lims.adminpanel.LocalEventArgs.Currency;
using gardenor.lims.shared;
using Microsoft.Extensions.Logging;
using Volo.Abp;
using Volo.Abp.EventBus;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.Currency.EventHandler
{
    public class CurrencyUpdatedEventHandler(ICoveragePlanManager coveragePlanManager,ICurrencyManager currencyManager)
        : LocalEventHandlerBase<CurrencyUpdatedEventHandler, CurrencyUpdatedEto>
    {
        private readonly ICurrencyManager CurrencyManager =                currencyManager;
        private readonly ICoveragePlanManager CoveragePlanManager = coveragePlanManager;

        /// <summary>
        /// ABP's UnitOfWork attribute runs the whole method in a single unit of work, which the
        /// exception below relies on.
        /// </summary>
        [UnitOfWork]
        public override async Task ProcessEventAsync(CurrencyUpdatedEto eventData, string? tenantName)
        {
            // The currency is read fresh by id rather than taken from the event payload. Value is
            // used without checking IsFailed.
            var currency = (await CurrencyManager.GetAsync(eventData.CurrencyId)).Value;
            // Only code and name are propagated, so a changed exchange rate is not passed to the
            // coverage plans here.
            var result = await CoveragePlanManager.UpdateCoveragePlanCurrencyAsync(currency.Id,
                currency.Code, currency.Name);
            // A failure is raised, so the currency's update rolls back with it.
            if (result.IsFailed) throw new BusinessException(message: result.Errors.JoinAsString(","));
            // This is reached only when the coverage plan update succeeded.
            Logger.LogInformation("Coverage Plan Currency Value Object Updated {service}", nameof(CurrencyUpdatedEventHandler));
        }

        protected override Dictionary<string, string> GetScopeInformation(CurrencyUpdatedEto eventData)
        {

            // The base scope is extended with the tenant and currency ids for log correlation.
            var data = base.GetScopeInformation(eventData);
            data.Add("TenantId", eventData.TenantId.ToString());
            data.Add("CurrencyId", eventData.CurrencyId.ToString());

            return data;
        }
    }
}
