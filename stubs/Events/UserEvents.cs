// Stand-in for the user events of the product's shared contracts (shared.Users), which no registry
// serves: the identity server sends GardenorUserLoginEto when a user logs in.
namespace shared.Users
{
    public class GardenorUserLoginEto
    {
        public Guid? TenantId { get; set; }

        public Guid UserId { get; set; }

        public DateTime LoginDate { get; set; }
    }
}
