/*
 * Applies a GLAB analysis update to the service whose code is the analysis id. If that lookup
 * fails or finds nothing, ProcessEventAsync republishes the event's fields as a
 * GlabCreateAnalysisEto, which the create handler consumes, and stops there. Otherwise it rebuilds
 * the child list, maps the event with CreateUpdateServiceDto, and calls
 * ServiceAppService.UpdateAsync with the stored entity's id. GetScopeInformation adds the tenant
 * and service code to the logging scope.
 */
using System.Threading.Tasks;
using gardenor.lims.adminpanel.CoveragePlanService;
using GARDENOR.LIS.GLABSync.Model.Events;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Distributed;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.Service.EventHandlers;

public class ServiceUpdatedDistributedEventHandler :
    DistributedEventHandlerBase<ServiceUpdatedDistributedEventHandler,GlabUpdateAnalysisEto>
{
    private readonly IServiceManager ServiceManager;
    private readonly IServiceServiceAppService ServiceAppService;
    /// <summary>
    /// Used only to turn an update for an unknown code into a create event.
    /// </summary>
    private readonly IDistributedEventBus DistributedEventBus;

    public ServiceUpdatedDistributedEventHandler(IServiceManager serviceManager,IServiceServiceAppService serviceAppService, IDistributedEventBus distributedEventBus)
    {
        ServiceManager = serviceManager;
        ServiceAppService = serviceAppService;
        DistributedEventBus = distributedEventBus;
    }
    
    [UnitOfWork]
    public override async Task ProcessEventAsync(GlabUpdateAnalysisEto eventData)
    {
        var childServices = new List<CreateUpdateServiceChildServiceDto>();
        
        var service = await ServiceManager.GetByCodeAsync(eventData.AnalysisId.ToString());
        
        // A failed lookup takes this path as well as a missing service, so an error also becomes a
        // create event; for example, an update for analysis 42 with no service "42" publishes a
        // create event with AnalysisId 42.
        if (service.IsFailed || service.Value==null)
        {
            // TenantName is copied along with the analysis fields, so the create handler's logging
            // scope shows the same tenant.
            var glabCreateAnalysisEto = new GlabCreateAnalysisEto
            {
                AnalysisId = eventData.AnalysisId,
                AnalysisName = eventData.AnalysisName,
                HISCode = eventData.HISCode,
                AnalysisType = eventData.AnalysisType,
                ChildAnalyses = eventData.ChildAnalyses,
                IsActive = eventData.IsActive,
                IsPrintable = eventData.IsPrintable,
                IsProfile = eventData.IsProfile,
                TenantName = eventData.TenantName
            };
            await DistributedEventBus.PublishAsync(glabCreateAnalysisEto);
            return;
        }
        // Children are rebuilt from the event each time, so the stored child set is replaced by
        // the event's list; a non-profile sends an empty list. They are looked up one at a time,
        // as the unit of work's database context runs one query at a time; an unknown code is
        // skipped.
        if (eventData.IsProfile)
        {
            foreach (var code in eventData.ChildAnalyses)
            {
                if ((await ServiceManager.GetByCodeAsync(code.ToString())).Value is { } serviceEntity)
                    childServices.Add(ServiceMapper.ToCreateUpdateServiceChildServiceDto(serviceEntity.ToServiceDto()));
            }
        }

        var updateServiceDto = CreateUpdateServiceDto(eventData, childServices);
        
        // The DTO takes its flags from the fixed values in CreateUpdateServiceDto, not from the
        // stored service.
        var serviceUpdateResult =
            await ServiceAppService.UpdateAsync(service.Value.Id, updateServiceDto);

        // Only success is logged; a failed update leaves no log entry and does not throw.
        if (serviceUpdateResult.IsSuccess)
        {
            Logger.LogDebug("Service Updated Successfully, Service : {service}, Method : {method}",
                nameof(ServiceUpdatedDistributedEventHandler), nameof(HandleEventAsync));
        }
        
    }
    protected override Dictionary<string, string> GetScopeInformation(GlabUpdateAnalysisEto eventData)
    {
        var baseInfo = base.GetScopeInformation(eventData);
        baseInfo.Add(nameof(eventData.TenantName), eventData.TenantName);
        baseInfo.Add("ServiceCode", eventData.AnalysisId.ToString());
        
        return baseInfo;
    }
    /// <summary>
    /// Uses the same fixed Discountable, Refundable, PreAuthorization and Taxable values as the
    /// create handler's mapping, with Code again taken from the analysis id.
    /// </summary>
    private CreateUpdateServiceDto CreateUpdateServiceDto(GlabUpdateAnalysisEto eventData,  List<CreateUpdateServiceChildServiceDto> childServices)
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
