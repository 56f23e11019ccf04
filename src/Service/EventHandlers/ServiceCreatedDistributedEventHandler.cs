/*
 * Keeps the service catalogue in step with GLAB by creating a service when a new analysis is
 * announced on the distributed event bus. The service is linked to the main price list and the
 * coverage plan that are both named "System Default". ProcessEventAsync checks three things: no
 * service already has the analysis id as its code, and both defaults exist. It then resolves
 * profile children into child DTOs, builds the create DTO with CreateCreateUpdateServiceDto, and
 * hands everything to the coverage-plan service app service. GetScopeInformation adds the tenant
 * and service code to the logging scope that the base class starts.
 */
using System.Threading.Tasks;
using gardenor.lims.adminpanel.CoveragePlanService;
using gardenor.lims.adminpanel.MainPriceList;
using GARDENOR.LIS.GLABSync.Model.Events;
using Microsoft.Extensions.Logging;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Distributed;
using gardenor.lims.adminpanel.CoveragePlan;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.Service.EventHandlers;

/// <summary>
/// Handles GlabCreateAnalysisEto messages by overriding the processing and scope hooks of
/// DistributedEventHandlerBase.
/// </summary>
public class ServiceCreatedDistributedEventHandler
    : DistributedEventHandlerBase<ServiceCreatedDistributedEventHandler,GlabCreateAnalysisEto>
{
    private readonly IServiceServiceAppService ServiceAppService;
    private readonly IServiceManager ServiceManager;
    private readonly ICoveragePlanServiceAppService CoveragePlanServiceAppService;
    private readonly IMainPriceListAppService MainPriceListAppService;
    private readonly ICoveragePlanAppService CoveragePlanAppService;

    public ServiceCreatedDistributedEventHandler(IServiceServiceAppService serviceAppService,
        ICoveragePlanServiceAppService coveragePlanServiceAppService, IServiceManager serviceManager,
        IMainPriceListAppService mainPriceListAppService, ICoveragePlanAppService coveragePlanAppService)

    {
        ServiceAppService = serviceAppService;
        CoveragePlanServiceAppService = coveragePlanServiceAppService;
        ServiceManager = serviceManager;
        MainPriceListAppService = mainPriceListAppService;
        CoveragePlanAppService = coveragePlanAppService;
    }

    [UnitOfWork]
    public override async Task ProcessEventAsync(GlabCreateAnalysisEto eventData)
    {
        // The analysis id, as text, is the service code: analysis 1234 is looked up under "1234",
        // the same value later written to Code.
        var existingServiceResult = await ServiceManager.GetByCodeAsync(eventData.AnalysisId.ToString());
        // Both defaults are found by the literal name "System Default", so renaming either record
        // makes every create event stop at the guard below.
        var mainPriceListResult = await MainPriceListAppService.GetMainPriceListByNameAsync("System Default");
        var coveragePlanResult = await CoveragePlanAppService.GetCoveragePlanByNameAsync("System Default");
        var service = existingServiceResult.Value;
        var mainPriceList = mainPriceListResult.Value;
        var coveragePlan = coveragePlanResult.Value;
        // Creation goes ahead only when the code is still free and both defaults were found, so a
        // repeated event for an analysis that was already created ends here without changes. The
        // three found objects are passed as the log placeholders.
        if (service != null || mainPriceList == null || coveragePlan == null)
        {
            Logger.LogError("Required data missing. Service: {serviceOk}, PriceList: {priceListOk}, CoveragePlan: {coverageOk}",
                service,
                mainPriceList,
                coveragePlan);
            return;
        }
        
        Logger.LogDebug("Service With Code: {code} Exists, Method : {method}", eventData.HISCode,
            "ServiceCreatedDistributedEventHandler");
        
        // Stays empty for a non-profile analysis, so such a service is created with no children.
        var childServices = new List<CreateUpdateServiceChildServiceDto>();

        if (eventData.IsProfile)
        {
            // Children are looked up one at a time, as the unit of work's database context runs one
            // query at a time, so child order in the DTO matches the event. A child code that does
            // not resolve is skipped.
            foreach (var code in eventData.ChildAnalyses)
            {
                if ((await ServiceManager.GetByCodeAsync(code.ToString())).Value is { } serviceEntity)
                    childServices.Add(ServiceMapper.ToCreateUpdateServiceChildServiceDto(serviceEntity.ToServiceDto()));
            }
        }

        var createUpdateServiceDto = CreateCreateUpdateServiceDto(eventData, childServices);
        
        // The service and its price-list and coverage-plan links are created in a single call,
        // inside this handler's unit of work. The analysis already exists in GLAB, so the migrator
        // mode only maps it, keeping its id as the code.
        var serviceCreateResult = await CoveragePlanServiceAppService
            .CreateServiceWithMainPriceListAndCoveragePlanAsync(createUpdateServiceDto,mainPriceList.Id, coveragePlan.Id, isMigrator: true);

        // Either outcome is only logged at debug level; a failed create does not throw, so the
        // handler returns normally.
        if (serviceCreateResult.IsSuccess)
        {
            Logger.LogDebug("Service Added Successfully, Service : {service}, Method : {method}",
                nameof(ServiceCreatedDistributedEventHandler), nameof(HandleEventAsync));
        }
        else
        {
            Logger.LogDebug("Fail, Service : {service}, Method : {method}", nameof(ServiceCreatedDistributedEventHandler),
                nameof(HandleEventAsync));
        }
    }

    /// <summary>
    /// Dictionary.Add throws if the base dictionary already holds "TenantName" or "ServiceCode".
    /// </summary>
    protected override Dictionary<string, string> GetScopeInformation(GlabCreateAnalysisEto eventData)
    {
        var baseInfo = base.GetScopeInformation(eventData);
        baseInfo.Add(nameof(eventData.TenantName), eventData.TenantName);
        baseInfo.Add("ServiceCode", eventData.AnalysisId.ToString());
        
        return baseInfo;
    }

    /// <summary>
    /// Discountable and Refundable are always true, and PreAuthorization and Taxable always false,
    /// whatever the event carries. The updated handler builds the same DTO, so both mappings must
    /// change together for created and updated services to match.
    /// </summary>
    private CreateUpdateServiceDto CreateCreateUpdateServiceDto(GlabCreateAnalysisEto eventData,  List<CreateUpdateServiceChildServiceDto> childServices)
    {
        return new CreateUpdateServiceDto
        {
            Code = eventData.AnalysisId.ToString(),
            Name = eventData.AnalysisName,
            HISCode = eventData.HISCode,
            Discountable = true,
            Refundable = true,
            PreAuthorization = false,
            Taxable = false,
            IsPrintable = eventData.IsPrintable,
            IsProfile = eventData.IsProfile,
            IsActive = eventData.IsActive,
            ChildServices = childServices,
            ServiceType = eventData.AnalysisType
        };
    }
}
