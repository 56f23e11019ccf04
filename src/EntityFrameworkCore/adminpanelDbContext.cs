using gardenor.lims.adminpanel.AdditionalInfo;
using gardenor.lims.adminpanel.AdditionalInfoType;
using gardenor.lims.adminpanel.Announcement;
using gardenor.lims.adminpanel.City;
using gardenor.lims.adminpanel.Country;
using gardenor.lims.adminpanel.CoveragePlan;
using gardenor.lims.adminpanel.CoveragePlanService;
using gardenor.lims.adminpanel.Currency;
using gardenor.lims.adminpanel.IdentityType;
using gardenor.lims.adminpanel.MainPriceList;
using gardenor.lims.adminpanel.MainPriceListService;
using gardenor.lims.adminpanel.Nationality;
using gardenor.lims.adminpanel.Organization;
using gardenor.lims.adminpanel.PatientLocation;
using gardenor.lims.adminpanel.Phlebotomist;
using gardenor.lims.adminpanel.ProviderCategory;
using gardenor.lims.adminpanel.ReferringFacility;
using gardenor.lims.adminpanel.Region;
using gardenor.lims.adminpanel.RefundReason;
using gardenor.lims.adminpanel.Service;
using gardenor.lims.adminpanel.Specialty;
using gardenor.lims.adminpanel.State;
using gardenor.lims.adminpanel.Tag;
using gardenor.lims.adminpanel.Title;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Identity.EntityFrameworkCore;
using Volo.Abp.SettingManagement;

namespace gardenor.lims.adminpanel.EntityFrameworkCore;

public class adminpanelDbContext : AbpDbContext<adminpanelDbContext>
{
    public DbSet<TitleEntity> Titles { get; set; }

    public DbSet<Setting> Settings { get; set; }

    public DbSet<AnnouncementEntity> Announcements { get; set; }

    public DbSet<TagEntity> Tags { get; set; }

    public DbSet<CountryEntity> Countries { get; set; }

    public DbSet<StateEntity> States { get; set; }

    public DbSet<CityEntity> Cities { get; set; }

    public DbSet<RegionEntity> Regions { get; set; }

    public DbSet<NationalityEntity> Nationalities { get; set; }

    public DbSet<IdentityTypeEntity> IdentityTypes { get; set; }

    public DbSet<SpecialtyEntity> Specialties { get; set; }

    public DbSet<ProviderCategoryEntity> ProviderCategories { get; set; }

    public DbSet<RefundReasonEntity> RefundReasons { get; set; }

    public DbSet<PatientLocationEntity> PatientLocations { get; set; }

    public DbSet<ReferringFacilityEntity> ReferringFacilities { get; set; }

    public DbSet<CurrencyEntity> Currencies { get; set; }

    public DbSet<PhlebotomistEntity> Phlebotomists { get; set; }

    public DbSet<ServiceEntity> Services { get; set; }

    public DbSet<MainPriceListEntity> MainPriceLists { get; set; }

    public DbSet<MainPriceListServiceEntity> MainPriceListServices { get; set; }

    public DbSet<CoveragePlanEntity> CoveragePlans { get; set; }

    public DbSet<CoveragePlanServiceEntity> CoveragePlanServices { get; set; }

    public DbSet<AdditionalInfoTypeEntity> AdditionalInfoTypes { get; set; }

    public DbSet<AdditionalInfoEntity> AdditionalInfos { get; set; }

    public DbSet<OrganizationEntity> Organizations { get; set; }

    public adminpanelDbContext(DbContextOptions<adminpanelDbContext> options) : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        builder.Entity<TitleEntity>(b => b.ToTable("Titles"));
        builder.Entity<Setting>(b => b.ToTable("Settings"));
        builder.Entity<AnnouncementEntity>(b => b.ToTable("Announcements"));
        builder.Entity<TagEntity>(b => b.ToTable("Tags"));
        builder.Entity<CountryEntity>(b => b.ToTable("Countries"));

        // The country, state and city parts are columns of their owner's table (Country_CountryId, ...).
        builder.Entity<StateEntity>(b =>
        {
            b.ToTable("States");
            b.ComplexProperty(s => s.Country);
        });
        builder.Entity<CityEntity>(b =>
        {
            b.ToTable("Cities");
            b.ComplexProperty(c => c.State);
            b.ComplexProperty(c => c.Country);
        });
        builder.Entity<RegionEntity>(b =>
        {
            b.ToTable("Regions");
            b.ComplexProperty(r => r.City);
            b.ComplexProperty(r => r.State);
            b.ComplexProperty(r => r.Country);
        });
        builder.Entity<NationalityEntity>(b => b.ToTable("Nationalities"));
        builder.Entity<IdentityTypeEntity>(b => b.ToTable("IdentityTypes"));
        builder.Entity<SpecialtyEntity>(b => b.ToTable("Specialties"));
        builder.Entity<ProviderCategoryEntity>(b => b.ToTable("ProviderCategories"));
        builder.Entity<RefundReasonEntity>(b => b.ToTable("RefundReasons"));
        builder.Entity<PatientLocationEntity>(b => b.ToTable("PatientLocations"));
        builder.Entity<ReferringFacilityEntity>(b => b.ToTable("ReferringFacilities"));
        builder.Entity<CurrencyEntity>(b => b.ToTable("Currencies"));
        builder.Entity<PhlebotomistEntity>(b => b.ToTable("Phlebotomists"));
        builder.Entity<ServiceEntity>(b =>
        {
            b.ToTable("Services");
            b.OwnsMany(s => s.Questions, q => q.ToJson());
            b.OwnsMany(s => s.ChildService, c => c.ToJson());
        });
        builder.Entity<MainPriceListEntity>(b =>
        {
            b.ToTable("MainPriceLists");
            b.OwnsMany(m => m.MainPriceListLogs, l => l.ToJson());
        });
        builder.Entity<MainPriceListServiceEntity>(b =>
        {
            b.ToTable("MainPriceListServices");
            b.ComplexProperty(s => s.MainPriceList);
            b.ComplexProperty(s => s.Service);
        });
        builder.Entity<CoveragePlanEntity>(b =>
        {
            b.ToTable("CoveragePlans");
            b.ComplexProperty(p => p.Currency);
            b.ComplexProperty(p => p.ParentCoveragePlan);
            b.ComplexProperty(p => p.ComplementaryCoveragePlan);
            b.ComplexProperty(p => p.LastComplementaryCoveragePlan);
            b.OwnsMany(p => p.CoveragePlanLogs, l => l.ToJson());
        });
        builder.Entity<CoveragePlanServiceEntity>(b =>
        {
            b.ToTable("CoveragePlanServices");
            b.ComplexProperty(s => s.CoveragePlan);
            b.ComplexProperty(s => s.Service);
            b.ComplexProperty(s => s.MainPriceList);
        });
        builder.Entity<AdditionalInfoTypeEntity>(b => b.ToTable("AdditionalInfoTypes"));
        builder.Entity<AdditionalInfoEntity>(b =>
        {
            b.ToTable("AdditionalInfos");
            b.ComplexProperty(a => a.AdditionalInfoType);
        });
        builder.Entity<OrganizationEntity>(b =>
        {
            b.ToTable("Organizations");
            b.ComplexProperty(o => o.Address);
        });
        builder.ConfigureIdentity();

        // Last, so the tenant filters cover every entity configured above.
        base.OnModelCreating(builder);
    }
}
