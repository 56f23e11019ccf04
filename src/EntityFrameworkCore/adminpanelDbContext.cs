using gardenor.lims.adminpanel.Title;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace gardenor.lims.adminpanel.EntityFrameworkCore;

public class adminpanelDbContext : AbpDbContext<adminpanelDbContext>
{
    public DbSet<TitleEntity> Titles { get; set; }

    public adminpanelDbContext(DbContextOptions<adminpanelDbContext> options) : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        builder.Entity<TitleEntity>(b => b.ToTable("Titles"));

        // Last, so the tenant filters cover every entity configured above.
        base.OnModelCreating(builder);
    }
}
