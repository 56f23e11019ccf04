/*
 * Read model with the reason's id and text, set through the constructor.
 */
namespace gardenor.lims.adminpanel.RefundReason;

public class RefundReasonDto : EntityDto<Guid>
{
    public string Text { get; set; }

    public RefundReasonDto(Guid id, string text)
    {
        Id = id;
        Text = text;
    }
}
