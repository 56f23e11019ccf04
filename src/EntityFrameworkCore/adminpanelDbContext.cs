/*
 * EF Core database context of the admin panel. It exposes one DbSet per aggregate, and in
 * OnModelCreating it names each table and decides how nested data is stored. Single nested objects
 * are complex properties that spread their fields into columns of the owner's row. Every OwnsMany
 * list is saved as one JSON column in that row, while branch testing units and HIS locations use a
 * BranchId foreign key instead. ConfigureIdentity adds ABP Identity's tables, and the base call
 * comes last.
 */
using gardenor.lims.adminpanel.AdditionalInfo;
using gardenor.lims.adminpanel.AdditionalInfoType;
using gardenor.lims.adminpanel.Announcement;
using gardenor.lims.adminpanel.Branch;
using gardenor.lims.adminpanel.City;
using gardenor.lims.adminpanel.Country;
using gardenor.lims.adminpanel.CoveragePlan;
using gardenor.lims.adminpanel.CoveragePlanService;
using gardenor.lims.adminpanel.Currency;
using gardenor.lims.adminpanel.Doctor;
using gardenor.lims.adminpanel.GlabUser;
using gardenor.lims.adminpanel.IdentityType;
using gardenor.lims.adminpanel.InsuranceProvider;
using gardenor.lims.adminpanel.MainPriceList;
using gardenor.lims.adminpanel.MainPriceListService;
using gardenor.lims.adminpanel.Nationality;
using gardenor.lims.adminpanel.Organization;
using gardenor.lims.adminpanel.Patient;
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

/// <summary>
/// AbpDbContext adds ABP's data filters, such as the tenant filter, and its auditing on save.
/// </summary>
public class adminpanelDbContext : AbpDbContext<adminpanelDbContext>
{
    /// <summary>
    /// Each DbSet is a query root; the table name comes from OnModelCreating, not from the property
    /// name.
    /// </summary>
    public DbSet<TitleEntity> Titles { get; set; }

    /// <summary>
    /// ABP's setting-management entity, mapped in this context under the table name Settings.
    /// </summary>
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

    public DbSet<InsuranceProviderEntity> InsuranceProviders { get; set; }

    public DbSet<BranchEntity> Branches { get; set; }

    public DbSet<GlabUserEntity> GlabUsers { get; set; }

    public DbSet<DoctorEntity> Doctors { get; set; }

    public DbSet<PatientEntity> Patients { get; set; }

    /// <summary>
    /// The options, including the connection, come from dependency injection.
    /// </summary>
    public adminpanelDbContext(DbContextOptions<adminpanelDbContext> options) : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        // ToTable fixes each table name, so renaming a DbSet property does not rename its table.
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
            // Questions and child services live in a JSON column of the service row, so they are
            // loaded and saved only together with their service.
            b.OwnsMany(s => s.Questions, q => q.ToJson());
            b.OwnsMany(s => s.ChildService, c => c.ToJson());
        });
        builder.Entity<MainPriceListEntity>(b =>
        {
            b.ToTable("MainPriceLists");
            // The log list is stored in the price list row as JSON, so it is read and written
            // whole with the price list.
            b.OwnsMany(m => m.MainPriceListLogs, l => l.ToJson());
        });
        builder.Entity<MainPriceListServiceEntity>(b =>
        {
            b.ToTable("MainPriceListServices");
            // Each row keeps copied price list and service values, so a change to either source
            // row does not reach these columns by itself.
            b.ComplexProperty(s => s.MainPriceList);
            b.ComplexProperty(s => s.Service);
        });
        builder.Entity<CoveragePlanEntity>(b =>
        {
            b.ToTable("CoveragePlans");
            b.ComplexProperty(p => p.Currency);
            // The parent, complementary and last complementary plans are copied into columns of
            // the plan's own row, not linked by foreign keys.
            b.ComplexProperty(p => p.ParentCoveragePlan);
            b.ComplexProperty(p => p.ComplementaryCoveragePlan);
            b.ComplexProperty(p => p.LastComplementaryCoveragePlan);
            b.ComplexProperty(p => p.InsuranceProvider);
            b.ComplexProperty(p => p.LinkedRequirementsForm);
            // Allowed branches and logs are JSON lists inside the plan row.
            b.OwnsMany(p => p.AllowedBranches, a => a.ToJson());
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
            // Each additional info row carries a copy of its type's fields in its own columns.
            b.ComplexProperty(a => a.AdditionalInfoType);
        });
        builder.Entity<OrganizationEntity>(b =>
        {
            b.ToTable("Organizations");
            // The address becomes columns of the organization row.
            b.ComplexProperty(o => o.Address);
        });
        builder.Entity<InsuranceProviderEntity>(b =>
        {
            b.ToTable("InsuranceProviders");
            b.ComplexProperty(p => p.Address);
            b.ComplexProperty(p => p.ProviderCategory);
            b.ComplexProperty(p => p.LinkedRequirementsForm);
            // Additional info and logs are JSON lists in the provider row, as with coverage plans.
            b.OwnsMany(p => p.AdditionalInfo, a => a.ToJson());
            b.OwnsMany(p => p.InsuranceProviderLogs, l => l.ToJson());
        });
        // Testing units and HIS locations are rows of their own tables, loaded with their branch.
        builder.Entity<BranchEntity>(b =>
        {
            b.ToTable("Branches");
            // Region, insurance provider and coverage plan are copied columns, while the four
            // lists are JSON in the branch row.
            b.ComplexProperty(r => r.Region);
            b.ComplexProperty(r => r.InsuranceProvider);
            b.ComplexProperty(r => r.CoveragePlan);
            b.OwnsMany(r => r.AdditionalInfo, a => a.ToJson());
            b.OwnsMany(r => r.WorkingTimes, w => w.ToJson());
            b.OwnsMany(r => r.CoveragePlans, p => p.ToJson());
            b.OwnsMany(r => r.BranchUsers, u => u.ToJson());
            // WithOne() is given no navigation, so a testing unit reaches its branch only through
            // BranchId.
            b.HasMany(r => r.TestingUnits).WithOne().HasForeignKey(t => t.BranchId);
            b.HasMany(r => r.HISLocations).WithOne().HasForeignKey(h => h.BranchId);
            // AutoInclude loads both collections with every branch query; IgnoreAutoIncludes is
            // needed to leave them out.
            b.Navigation(r => r.TestingUnits).AutoInclude();
            b.Navigation(r => r.HISLocations).AutoInclude();
        });
        builder.Entity<BranchTestingUnitEntity>(b =>
        {
            b.ToTable("BranchTestingUnits");
            // Each testing unit's users are a JSON list in its own row.
            b.OwnsMany(t => t.TestingUnitUsers, u => u.ToJson());
        });
        // HIS locations have no nested data and need only their table name.
        builder.Entity<BranchHISLocationsEntity>(b => b.ToTable("BranchHISLocations"));
        builder.Entity<GlabUserEntity>(b =>
        {
            b.ToTable("GlabUsers");
            // A GLAB user's branch roles and additional info are JSON lists in its row.
            b.OwnsMany(u => u.UserBranchRoles, r => r.ToJson());
            b.OwnsMany(u => u.AdditionalInfo, a => a.ToJson());
        });
        builder.Entity<DoctorEntity>(b =>
        {
            b.ToTable("Doctors");
            // Address becomes columns of the doctor row (Address_RegionId and the four names).
            // This is what lets UpdateDoctorAddressAsync filter on Address.RegionId, and why it
            // must rewrite the names when a region changes.
            b.ComplexProperty(d => d.Address);
            // Specialties, GLAB users and additional info are three JSON columns. DoctorEntity
            // replaces these lists whole, and each one is saved as one column value.
            b.OwnsMany(d => d.Specialties, s => s.ToJson());
            b.OwnsMany(d => d.GlabUsers, g => g.ToJson());
            b.OwnsMany(d => d.AdditionalInfo, a => a.ToJson());
        });
        builder.Entity<PatientEntity>(b =>
        {
            b.ToTable("Patients");
            // Address, identity type, nationality and title are copied columns; additional info is
            // a JSON list.
            b.ComplexProperty(p => p.Address);
            b.ComplexProperty(p => p.IdentityType);
            b.ComplexProperty(p => p.Nationality);
            b.ComplexProperty(p => p.Title);
            b.OwnsMany(p => p.AdditionalInfo, a => a.ToJson());
        });
        // Adds ABP Identity's tables, such as users and roles, to this context, so a doctor's
        // login user lives in the same database as the doctor.
        builder.ConfigureIdentity();

        // Last, so the tenant filters cover every entity configured above.
        base.OnModelCreating(builder);
    }
}
