/*
 * Tenant-scoped refund reason holding only its text. New instances come from Create, and later
 * changes go through the static Update, which is the only code that writes Text after
 * construction.
 */
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.RefundReason;

public class RefundReasonEntity : AggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; private set; }

    public string Text { get; private set; }

    private RefundReasonEntity()
    {
    }

    private RefundReasonEntity(Guid id, string text) : base(id)
    {
        Text = text;
    }

    public static RefundReasonEntity Create(Guid id, string text) => new(id, text);

    // Changes the given entity in place and returns it.
    public static RefundReasonEntity Update(RefundReasonEntity entity, string text)
    {
        entity.Text = text;
        return entity;
    }
}
