/*
 * Carries a GLAB user's id with a new password and its confirmation.
 */
namespace gardenor.lims.adminpanel.GlabUser;

public class ResetPasswordDto
{
    public Guid Id { get; set; }

    public string NewPassword { get; set; }

    public string ConfirmPassword { get; set; }
}
