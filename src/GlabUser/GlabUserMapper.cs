/*
 * Extension methods that translate between the Glab user entity, its DTOs and the argument objects
 * passed to lower layers. Each method copies properties one to one with no validation or
 * defaulting, so null inputs stay null in the result. The constructor-based mappings depend on
 * positional argument order, while the initializer-based ones name each field. The nested
 * branch-role and additional-info collections are converted by the helpers at the end of the
 * class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using gardenor.lims.adminpanel.Args;
using gardenor.lims.adminpanel.GlabUser.Dtos;
using shared.GlabUsers;

namespace gardenor.lims.adminpanel.GlabUser;
public static class GlabUserMapper
{
    /// <summary>
    /// The new record's Id comes from the caller rather than the DTO, so the caller must choose or
    /// generate it before mapping.
    /// </summary>
    public static GlabUserArgs.CreateGlabUserArgs ToCreateGlabUserArgs(this CreateGlabUserDto input, Guid id)
    {
        return new GlabUserArgs.CreateGlabUserArgs
        {
            Id = id,
            GivenName = input.GivenName,
            MiddleName = input.MiddleName,
            UserId = input.UserId,
            UserName = input.UserName,
            IdentityNumber = input.IdentityNumber,
            PhoneNumber = input.PhoneNumber,
            Email = input.Email,
            EmployeeID = input.EmployeeID,
            Attachments = input.Attachments,
            IsActive = input.IsActive,
            EmploymentDate = input.EmploymentDate,
            LockoutEnabled = input.LockoutEnabled,
            LastName = input.LastName,
            Code = input.Code
        };
    }

    public static GlabUserDto ToGlabUserDto(this GlabUserEntity input)
    {
        // Arguments are positional, so adding or reordering a GlabUserDto constructor parameter
        // must be matched here. Otherwise same-typed neighbours, such as the three name fields,
        // would swap without a compile error. Branch roles and additional info are materialised
        // into new lists, and Select throws if either collection is null.
        return new GlabUserDto(input.Id, input.UserId, input.UserName, input.Email, input.IsActive, input.GivenName, input.MiddleName, input.LastName,
         input.PhoneNumber, input.SignatureImage, input.UserPhoto, input.Attachments, input.EmployeeID, input.IdentityNumber, input.EmploymentDate,
          input.LockoutEnabled, input.CreationTime, input.LastLoginDate, input.Password,
          input.UserBranchRoles.Select(x => x.ToGlabUserBranchRoleDto()).ToList(),
          input.AdditionalInfo.Select(x => x.ToGlabUserAdditionalInfoDto()).ToList());
    }

    public static GlabUserArgs.GlabUserCreateFilteredQueryArgs ToGlabUserCreateFilteredQueryArgs(this GlabUserGetListDto input)
    {
        // Filter values, including the Ids, UserIds, Roles and BranchIds lists, are copied as
        // given with no defaulting.
        return new GlabUserArgs.GlabUserCreateFilteredQueryArgs
        {
            Email = input.Email,
            Ids = input.Ids,
            UserIds = input.UserIds,
            IsActive = input.IsActive,
            EmployeeID = input.EmployeeID,
            IdentityNumber = input.IdentityNumber,
            Name = input.Name,
            PhoneNumber = input.PhoneNumber,
            UserName = input.UserName,
            Roles = input.Roles,
            BranchIds = input.BranchIds
        };
    }

    public static UpdateGlabUserDto ToUpdateGlabUserDto(this GlabUserEntity input)
    {
        // Builds an update DTO that mirrors the stored entity. Code and Password are not filled
        // in, so they keep the DTO's default values.
        return new UpdateGlabUserDto
        {
            Id = input.Id,
            UserId = input.UserId,
            UserName = input.UserName,
            Email = input.Email,
            IsActive = input.IsActive,
            LockoutEnabled = input.LockoutEnabled,
            Attachments = input.Attachments,
            EmployeeID = input.EmployeeID,
            IdentityNumber = input.IdentityNumber,
            GivenName = input.GivenName,
            MiddleName = input.MiddleName,
            PhoneNumber = input.PhoneNumber,
            EmploymentDate = input.EmploymentDate,
            LastName = input.LastName,
            SignatureImage = input.SignatureImage,
            UserPhoto = input.UserPhoto
        };
    }
    public static GlabUserArgs.UpdateGlabUserArgs ToUpdateGlabUserArgs(this UpdateGlabUserDto input)
    {
        // Id, UserId and Code on the DTO are not copied, so the target user must be identified
        // separately when these args are used. Password is not part of this mapping.
        return new GlabUserArgs.UpdateGlabUserArgs
        {
            UserName = input.UserName,
            UserPhoto = input.UserPhoto,
            Email = input.Email,
            IsActive = input.IsActive,
            LockoutEnabled = input.LockoutEnabled,
            Attachments = input.Attachments,
            EmployeeID = input.EmployeeID,
            IdentityNumber = input.IdentityNumber,
            GivenName = input.GivenName,
            MiddleName = input.MiddleName,
            PhoneNumber = input.PhoneNumber,
            SignatureImage = input.SignatureImage,
            LastName = input.LastName,
            EmploymentDate = input.EmploymentDate,
        };
    }

    public static GlabUserArgs.UpdateGlabUserArgs ToUpdateGlabUserArgs(this SendUpdateGlabUser input)
    {
        // This overload copies the same fields as the DTO overload plus Password, which only this
        // one carries into the update args.
        return new GlabUserArgs.UpdateGlabUserArgs
        {
            UserName = input.UserName,
            UserPhoto = input.UserPhoto,
            Email = input.Email,
            IsActive = input.IsActive,
            LockoutEnabled = input.LockoutEnabled,
            Attachments = input.Attachments,
            EmployeeID = input.EmployeeID,
            IdentityNumber = input.IdentityNumber,
            GivenName = input.GivenName,
            MiddleName = input.MiddleName,
            PhoneNumber = input.PhoneNumber,
            SignatureImage = input.SignatureImage,
            LastName = input.LastName,
            EmploymentDate = input.EmploymentDate,
            Password = input.Password
        };
    }

    public static GlabUserBranchRoleDto ToGlabUserBranchRoleDto(this GlabUserBranchAuthorityRoleValueObject input)
    {
        return new GlabUserBranchRoleDto(input.GlabUserId, input.UserId, input.AuthorityBranchId, input.AuthorityBranchName, input.Roles);
    }

    public static List<GlabUserBranchRolesDto> ToGlabUserBranchRolesListDto(this IReadOnlyCollection<GlabUserBranchAuthorityRoleValueObject> input)
    {
        // Produces one entry per branch authority and copies Roles into a new list. An empty input
        // yields an empty list, and two branches yield a list of two DTOs.
        return input.Select(x => new GlabUserBranchRolesDto(x.AuthorityBranchId, x.AuthorityBranchName, x.Roles.ToList())).ToList();
    }

    /// <summary>
    /// Copies the value object's six values, including its validation pattern and obligatoriness,
    /// unchanged into the DTO.
    /// </summary>
    public static GlabUserAdditionalInfoDto ToGlabUserAdditionalInfoDto(this GlabUserAdditionalInfoValueObject source)
    => new GlabUserAdditionalInfoDto(source.GlabUserId, source.AdditionalInfoTypeId,
    source.AdditionalInfoTypeName, source.AdditionalInfoValue, source.ValidationRegex, source.Obligatoriness);
}
