/*
 * Wraps the service repository for the app layer: reads and filtered queries come back as
 * FluentResults values, and writes go to the repository. Every Result this class builds is Ok, so
 * a missing entity or a store error surfaces as an exception rather than a failed result. Updates
 * and deletes write first and then publish a local event carrying the tenant and service id;
 * creates and reads publish nothing.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.Service;
using gardenor.lims.adminpanel.LocalEventArgs.Service;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Local;

namespace gardenor.lims.adminpanel.Service;

public class ServiceManager : IServiceManager, ITransientDependency
{
    private readonly IRepository<ServiceEntity, Guid> ServiceRepository;
    private readonly ILocalEventBus LocalEventBus;

    public ServiceManager(IRepository<ServiceEntity, Guid> serviceRepository,
        ILocalEventBus localEventBus)
    {
        ServiceRepository = serviceRepository;
        LocalEventBus = localEventBus;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<ServiceEntity>> GetAsync(Guid id) => Result.Ok(await ServiceRepository.GetAsync(id));

    // Ok(null) when no service has the code: callers test the value for null.
    public async Task<Result<ServiceEntity?>> GetByCodeAsync(string code)
    {
        var query = await ServiceRepository.GetQueryableAsync();
        // The code must match exactly; if more than one service shares a code, whichever the store
        // returns first wins.
        return Result.Ok<ServiceEntity?>(await query.FirstOrDefaultAsync(s => s.Code == code));
    }

    // A service that is already part of a profile cannot be a profile itself.
    public async Task<Result<bool>> CheckIfServiceCanBeProfileAsync(Guid serviceId)
    {
        var query = await ServiceRepository.GetQueryableAsync();
        // Example: if profile P lists service S among its child services, this returns Ok(false)
        // for S, while a service in no child list returns Ok(true).
        return Result.Ok(!await query.AnyAsync(s => s.ChildService != null && s.ChildService.Any(c => c.ServiceId == serviceId)));
    }

    // Only the filters that are set apply.
    public async Task<Result<IQueryable<ServiceEntity>>> CreateFilteredQuery(ServiceCreateFilteredQueryArgs args)
    {
        var query = await ServiceRepository.GetQueryableAsync();
        // Code, HIS code and name match by substring, so Code "AB" matches "XABY", and a blank or
        // whitespace text is skipped; each flag, when given, must match exactly.
        return Result.Ok(query
            .WhereIf(!string.IsNullOrWhiteSpace(args.Code), s => s.Code.Contains(args.Code!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.HISCode), s => s.HISCode.Contains(args.HISCode!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.Name), s => s.Name.Contains(args.Name!))
            .WhereIf(args.ServiceType.HasValue, s => s.ServiceType == args.ServiceType)
            .WhereIf(args.IsActive.HasValue, s => s.IsActive == args.IsActive)
            .WhereIf(args.Taxable.HasValue, s => s.Taxable == args.Taxable)
            .WhereIf(args.Discountable.HasValue, s => s.Discountable == args.Discountable)
            .WhereIf(args.PreAuthorization.HasValue, s => s.PreAuthorization == args.PreAuthorization)
            .WhereIf(args.Refundable.HasValue, s => s.Refundable == args.Refundable)
            .WhereIf(args.IsPrintable.HasValue, s => s.IsPrintable == args.IsPrintable)
            .WhereIf(args.IsProfile.HasValue, s => s.IsProfile == args.IsProfile));
    }

    public Task<IQueryable<ServiceEntity>> GetQueryableAsync() => ServiceRepository.GetQueryableAsync();

    /// <summary>
    /// Creating publishes no event, unlike update and delete.
    /// </summary>
    public async Task<Result<ServiceEntity>> CreateAsync(ServiceEntity service) =>
        Result.Ok(await ServiceRepository.InsertAsync(service));

    // The local event carries the change on to the price lists and coverage plans that copy the service.
    public async Task<Result<ServiceEntity>> UpdateAsync(ServiceEntity service, UpdateServiceArgs args)
    {
        // The entity changes before it is saved, so the stored row and the event both reflect
        // args.
        service.Update(args);
        await ServiceRepository.UpdateAsync(service);
        // A host service has no tenant, so Guid.Empty is sent, and LocalEventHandlerBase turns
        // Guid.Empty back into the host.
        await LocalEventBus.PublishAsync(new ServiceUpdatedLocalEto
        {
            TenantId = service.TenantId ?? Guid.Empty,
            ServiceId = service.Id
        });
        return Result.Ok(service);
    }

    // An unknown id is left alone and raises no event.
    public async Task<Result> DeleteAsync(Guid id)
    {
        var service = await ServiceRepository.FindAsync(id);
        if (service != null)
        {
            await DeleteAndPublishAsync(service);
        }

        return Result.Ok();
    }

    public async Task<Result> DeleteManyAsync(List<Guid> ids)
    {
        // Ids with no service are skipped, and duplicate ids still match each entity once, so each
        // found service is deleted and announced once; an empty list deletes nothing and returns
        // Ok.
        foreach (var service in await ServiceRepository.GetListAsync(s => ids.Contains(s.Id)))
        {
            await DeleteAndPublishAsync(service);
        }

        return Result.Ok();
    }

    // The local event takes the service off the main price lists.
    private async Task DeleteAndPublishAsync(ServiceEntity service)
    {
        // Deleting before publishing means the event only goes out after the repository call has
        // returned.
        await ServiceRepository.DeleteAsync(service);
        await LocalEventBus.PublishAsync(new ServiceDeletedLocalEto
        {
            TenantId = service.TenantId ?? Guid.Empty,
            ServiceId = service.Id
        });
    }
}
