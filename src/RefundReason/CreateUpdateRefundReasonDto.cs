/*
 * Input for creating or rewording a refund reason: only its text.
 */
namespace gardenor.lims.adminpanel.RefundReason;

public class CreateUpdateRefundReasonDto
{
    public string Text { get; set; }
}
