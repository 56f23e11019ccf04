/*
 * Insurance provider creation input: every update field, plus an Id and an optional UserId.
 */
namespace gardenor.lims.adminpanel.Args.InsuranceProvider;

public class CreateInsuranceProviderArgs : UpdateInsuranceProviderArgs
{
    public Guid Id { get; set; }

    public Guid? UserId { get; set; }
}
