/*
 * Reacts to a distributed login event by writing the event's login date onto each record linked to
 * the event's user id: the one PritavikUserManager finds, the doctor and the patient. All work
 * runs in one unit of work, under the event's tenant and under a principal built from the
 * configured options' Id and UserName. As a result, the lookups and updates see that tenant and
 * that user as current. The three lookups are independent, and a missing record is skipped. Any
 * exception is logged as critical and not rethrown, so the method returns normally to whatever
 * delivered the event.
 */
using System.Security.Claims;
using gardenor.lims.adminpanel.PritavikUser;
using gardenor.lims.adminpanel.GlabUser;
using gardenor.lims.adminpanel.Doctor;
using gardenor.lims.adminpanel.Patient;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using shared.Users;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Security.Claims;
using Volo.Abp.Threading;
using Volo.Abp.Uow;
using Volo.Abp.Data;

namespace gardenor.lims.adminpanel.GardenorUsers;
public class GardenorUserLoginEventHandler :    IDistributedEventHandler<GardenorUserLoginEto>, ITransientDependency
{    
    IAbpLazyServiceProvider LazyServiceProvider { get; }
    private IGlabUserManager PritavikUserManager  { get; }
    private ILogger<GardenorUserLoginEventHandler> Logger { get; set; }
    /// <summary>
    /// Read once from IOptions at construction. Its Id and UserName become the claims of the
    /// principal used while handling.
    /// </summary>
    private readonly PritavikUserOptions PritavikUserOptions;
    private readonly IPatientManager PatientManager;
    private readonly IDoctorManager DoctorManager;
    private ICurrentTenant CurrentTenant;
    public ICurrentPrincipalAccessor CurrentPrincipalAccessor { get; }

    public GardenorUserLoginEventHandler(ILogger<GardenorUserLoginEventHandler> logger,
        ICurrentTenant currentTenant,IAbpLazyServiceProvider lazyServiceProvider,
        ICurrentPrincipalAccessor currentPrincipalAccessor,IOptions<PritavikUserOptions> pritavikUserOptions,
        IGlabUserManager pritavikUserManager,IDoctorManager doctorManager
        ,IPatientManager patientManager)
    {
        Logger = logger;
        CurrentTenant = currentTenant;
        DoctorManager = doctorManager;
        PatientManager = patientManager;
        PritavikUserManager = pritavikUserManager;
        PritavikUserOptions = pritavikUserOptions.Value;
        LazyServiceProvider = lazyServiceProvider;
        CurrentPrincipalAccessor = currentPrincipalAccessor;
    }


    /// <summary>
    /// Virtual so ABP's interceptor can wrap the call, letting all three updates share the unit of
    /// work.
    /// </summary>
    [UnitOfWork]
    public virtual async Task HandleEventAsync(GardenorUserLoginEto eventData)
    {
        try
        {
            // Every log entry inside this block carries the handler name and a fresh correlation
            // id from GetScopeInformation.
            using (Logger.BeginScope(GetScopeInformation()))
            {

                Logger.LogInformation("GardenorUserLoginEventHandler Begin, Service : {service}, Method : {method}",nameof(GardenorUserLoginEventHandler), nameof(HandleEventAsync));
                // NameIdentifier and Name are the only two claims, and they identify the
                // configured user, not the user who logged in.
                var identity = new ClaimsIdentity(new Claim[]
                {
                    new Claim(ClaimTypes.NameIdentifier, PritavikUserOptions.Id.ToString()),
                    new Claim(ClaimTypes.Name, PritavikUserOptions.UserName)
                });
                
                var newPrincipal = new ClaimsPrincipal(identity);

                // The tenant is switched before the principal. Both revert when their using blocks
                // end, including on exceptions.
                using (CurrentTenant.Change(eventData.TenantId))
                {
                    using (CurrentPrincipalAccessor.Change(newPrincipal))
                    {
                        // A null Value means this user id has no such record, which is expected: a
                        // user may have none, some or all of the three.
                        var pritavikUser = (await PritavikUserManager.GetGlabUserByUserIdAsync(eventData.UserId)).Value;
                        if (pritavikUser is not null)
                        {
                            pritavikUser = (await PritavikUserManager.UpdateLastLoginDateAsync(pritavikUser,eventData.LoginDate)).Value;
                            Logger.LogDebug("PritavikUser LastLoginDate Updated Successfully, Service : {service}, Method : {method}", nameof(GardenorUserLoginEventHandler), nameof(HandleEventAsync));
                        }

                        var doctor = (await DoctorManager.GetDoctorByUserIdAsync(eventData.UserId)).Value;
                        if (doctor is not null)
                        {
                            doctor = (await DoctorManager.UpdateLastLoginDateAsync(doctor,eventData.LoginDate)).Value;
                            Logger.LogDebug("Doctor LastLoginDate Updated Successfully, Service : {service}, Method : {method}", nameof(GardenorUserLoginEventHandler), nameof(HandleEventAsync));
                        }

                        var patient = (await PatientManager.GetPatientByUserIdAsync(eventData.UserId)).Value;
                        if (patient is not null)
                        {
                            patient = (await PatientManager.UpdateLastLoginDateAsync(patient,eventData.LoginDate)).Value;
                            Logger.LogDebug("Patient LastLoginDate Updated Successfully, Service : {service}, Method : {method}", nameof(GardenorUserLoginEventHandler), nameof(HandleEventAsync));
                        }
                    }
                }
                Logger.LogInformation("GardenorUserLoginEventHandler End, Service : {service}, Method : {method}",nameof(GardenorUserLoginEventHandler), nameof(HandleEventAsync));
             }
        }
        catch (Exception ex)
        {
            // The exception is logged with its message and not rethrown, so the handler reports no
            // failure to the event bus.
            Logger.LogCritical(ex, "This Error {error} was Detected In Service : {service}, Method : {method}", ex.Message,
                nameof(GardenorUserLoginEventHandler), nameof(HandleEventAsync));
        }
    }
    /// <summary>
    /// A new Guid is made on every call, so each handled event gets its own correlation id instead
    /// of one taken from the event.
    /// </summary>
    private Dictionary<string, string> GetScopeInformation()
    {
        return new Dictionary<string, string>()
        {
            { "HandlerName", nameof(GardenorUserLoginEventHandler) },
            { "CorrelationId", Guid.NewGuid().ToString() }
        };
    }
}
