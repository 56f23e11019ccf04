/*
 * Copies a coverage plan entity into a coverage plan transfer object, flattening its insurance
 * provider and linked requirements form references into plain id and name fields. Both overloads
 * set the same fields: one on a new object, the other on a passed-in destination that it returns.
 */
using gardenor.lims.adminpanel.CoveragePlan;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace gardenor.lims.adminpanel.EntitySynchronizerMappers;

public class CoveragePlanEntity_CoveragePlanEtoMapping : IObjectMapper<CoveragePlanEntity, CoveragePlanEto>, ITransientDependency
{

    /// <summary>
    /// InsuranceProvider must be non-null because it is read without a null check. The linked form
    /// is optional, and without one both its id and its name come out null.
    /// </summary>
    public CoveragePlanEto Map(CoveragePlanEntity source)
    {
        return new CoveragePlanEto
        {
            Id = source.Id,
            TenantId = source.TenantId,
            Name = source.Name,
            Code = source.Code,
            Active = source.Active,
            InsuranceProviderId = source.InsuranceProvider.InsuranceProviderId,
            LinkedRequirementsFormId = source.LinkedRequirementsForm?.LinkedRequirementsFormId,
            LinkedRequirementsFormName = source.LinkedRequirementsForm?.LinkedRequirementsFormName,
            EntityVersion = source.EntityVersion

        };
    }

    public CoveragePlanEto Map(CoveragePlanEntity source, CoveragePlanEto destination)
    {
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.Name = source.Name;
        destination.Code = source.Code;
        destination.Active = source.Active;
        destination.InsuranceProviderId = source.InsuranceProvider.InsuranceProviderId;
        destination.EntityVersion = source.EntityVersion;
        destination.LinkedRequirementsFormId = source.LinkedRequirementsForm?.LinkedRequirementsFormId;
        destination.LinkedRequirementsFormName = source.LinkedRequirementsForm?.LinkedRequirementsFormName;
        return destination;
    }
}
