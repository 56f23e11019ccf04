/*
 * Returns one page of identity users with their role ids. Users are filtered by optional
 * case-insensitive substring matches on phone number, email and user name, and by holding any of
 * the given roles. The total is counted before sorting and paging.
 */
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;
using Microsoft.EntityFrameworkCore;


namespace gardenor.lims.adminpanel.Identity;

public class GardenorIdentityUserAppService: ApplicationService, IGardenorIdentityUserAppService
{
    private IIdentityUserRepository UserRepository;

    public GardenorIdentityUserAppService(IIdentityUserRepository userRepository)
    {
        UserRepository = userRepository;
    }

    public async Task<PagedResultDto<IdentityUserWithRolesDto>> GardenorGetListAsync(IdentityUserGetListDto input)
    {
        // Each filter applies only when its input is set. For example, Email ' Lab ' keeps a user
        // whose trimmed, lowercased email contains 'lab', and Roles [r1, r2] keeps users holding
        // r1 or r2.
        var filteredQuery = (await UserRepository.GetDbSetAsync()).Include(x => x.Roles)
            .WhereIf(!string.IsNullOrWhiteSpace(input.PhoneNumber), x =>
                x.PhoneNumber.Trim().ToLower().Contains(input.PhoneNumber.Trim().ToLower()))
            .WhereIf(!string.IsNullOrWhiteSpace(input.Email),
                x => x.Email.Trim().ToLower().Contains(input.Email.Trim().ToLower()))
            .WhereIf(!string.IsNullOrWhiteSpace(input.UserName),
                x => x.UserName.Trim().ToLower().Contains(input.UserName.Trim().ToLower()))
            .WhereIf(input.Roles != null && input.Roles.Count() > 0,
                x => x.Roles.Any(r => input.Roles.Contains(r.RoleId)));

        // Counted on the filtered query, so TotalCount covers every match, not just this page.
        var totalCount = await AsyncExecuter.CountAsync(filteredQuery);

        filteredQuery = filteredQuery.ApplySorting(input.Sorting);
        filteredQuery = filteredQuery.ApplyPaging(input.SkipCount, input.MaxResultCount);

        var entities = await AsyncExecuter.ToListAsync(filteredQuery);

        return new PagedResultDto<IdentityUserWithRolesDto>
        {
            Items = entities.Select(x => x.ToIdentityUserWithRolesDto()).ToList(),
            TotalCount = totalCount
        };
    }
}
