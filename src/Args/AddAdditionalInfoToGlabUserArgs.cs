using gardenor.lims.adminpanel.Args.AdditionalInfo;

namespace gardenor.lims.adminpanel.Args;

public static partial class GlabUserArgs
{
    /// <summary>
    /// The full new set of a staff user's additional info fields.
    /// </summary>
    public class AddAdditionalInfoToGlabUserArgs
    {
        public Guid GlabUserId { get; set; }

        public List<AdditionalInfoValueObjectArgs> AdditionalInfo { get; set; } = new();
    }
}
