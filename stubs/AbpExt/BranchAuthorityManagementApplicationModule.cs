// Stand-in for the branch authority module (AbpExt.BranchAuthorityManagement), another team's
// package that no registry serves. Its services and events are in BranchAuthorityAppServices.cs.
using Volo.Abp.Modularity;

namespace AbpExt.BranchAuthorityManagement
{
    public class BranchAuthorityManagementApplicationModule : AbpModule
    {
    }
}
