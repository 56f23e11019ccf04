// Stand-in for the branch authority module (AbpExt.BranchAuthorityManagement), another team's
// package that no registry serves. Its services join as the branch issues need them.
using Volo.Abp.Modularity;

namespace AbpExt.BranchAuthorityManagement
{
    public class BranchAuthorityManagementApplicationModule : AbpModule
    {
    }
}
