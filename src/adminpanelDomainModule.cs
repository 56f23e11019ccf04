/*
 * Declares, for the distributed entity event options, which event transfer object stands for each
 * entity type: the adminpanel aggregates and the identity user. Each Add call pairs one entity
 * type with the Eto type whose shape its events carry. An entity type with no Add line here gets
 * no mapping from this module, so an entity that must be synchronised needs an Eto class and a
 * line in this list. The list is set up once, in ConfigureServices.
 */
using gardenor.lims.EtoEventArgs;
using gardenor.lims.adminpanel.AdditionalInfo;
using gardenor.lims.adminpanel.AdditionalInfoType;
using gardenor.lims.adminpanel.Branch;
using gardenor.lims.adminpanel.City;
using gardenor.lims.adminpanel.Country;
using gardenor.lims.adminpanel.CoveragePlan;
using gardenor.lims.adminpanel.Currency;
using gardenor.lims.adminpanel.Doctor;
using gardenor.lims.adminpanel.IdentityType;
using gardenor.lims.adminpanel.InsuranceProvider;
using gardenor.lims.adminpanel.Nationality;
using gardenor.lims.adminpanel.Organization;
using gardenor.lims.adminpanel.Patient;
using gardenor.lims.adminpanel.Phlebotomist;
using gardenor.lims.adminpanel.Region;
using gardenor.lims.adminpanel.Service;
using gardenor.lims.adminpanel.Specialty;
using gardenor.lims.adminpanel.State;
using gardenor.lims.adminpanel.Tag;
using Volo.Abp.Domain.Entities.Events.Distributed;
using Volo.Abp.Identity;
using Volo.Abp.Modularity;

namespace gardenor.lims.adminpanel;

public class adminpanelDomainModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // Changes of these entities go out as entity events, through the mappers in EntitySynchronizerMappers.
        Configure<AbpDistributedEntityEventOptions>(options =>
        {
            // TagEto copies Id, TenantId, Name and EntityVersion, so every tag change event also
            // carries the version counter that TagEntity keeps through IHasEntityVersion.
            options.Add<TagEntity, TagEto>();
            options.Add<CountryEntity, CountryEto>();
            options.Add<StateEntity, StateEto>();
            options.Add<CityEntity, CityEto>();
            options.Add<RegionEntity, RegionEto>();
            options.Add<NationalityEntity, NationalityEto>();
            options.Add<IdentityTypeEntity, IdentityTypeEto>();
            options.Add<SpecialtyEntity, SpecialtyEto>();
            options.Add<CurrencyEntity, CurrencyEto>();
            options.Add<PhlebotomistEntity, PhlebotomistEto>();
            options.Add<AdditionalInfoTypeEntity, AdditionalInfoTypeEto>();
            options.Add<AdditionalInfoEntity, AdditionalInfoEto>();
            options.Add<OrganizationEntity, OrganizationEto>();
            // Login users go out as the identity server sends them, through gardenor/lims/idserver/Mapping.
            options.Add<IdentityUser, GardenorUserEto>();
            options.Add<ServiceEntity, ServiceEto>();
            options.Add<DoctorEntity, DoctorEto>();
            options.Add<PatientEntity, PatientEto>();
            options.Add<InsuranceProviderEntity, InsuranceProviderEto>();
            options.Add<CoveragePlanEntity, CoveragePlanEto>();
            options.Add<BranchEntity, BranchEto>();
        });
    }
}
