/*
 * Doctor creation input: every update field, plus an Id and an optional UserId.
 */
namespace gardenor.lims.adminpanel.Args.DoctorArgs;

public class CreateDoctorArgs : UpdateDoctorArgs
{
    public Guid Id { get; set; }

    public Guid? UserId { get; set; }
}
