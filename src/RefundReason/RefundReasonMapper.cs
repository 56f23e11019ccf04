/*
 * Maps a refund reason entity to its DTO, copying only the id and text.
 */
namespace gardenor.lims.adminpanel.RefundReason
{
    public static class RefundReasonMapper
    {
        public static RefundReasonDto ToRefundReasonDto(this RefundReasonEntity source)
        {
            return new RefundReasonDto(
                source.Id, source.Text
            );
        }
    }
}
