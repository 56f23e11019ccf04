/*
 * Request body carrying the new name when a state is renamed.
 */
namespace gardenor.lims.adminpanel.State;

public class UpdateStateDto
{
    public string StateName { get; set; }
}
