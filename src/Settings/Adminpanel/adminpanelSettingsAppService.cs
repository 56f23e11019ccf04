/*
 * Reads and writes per-tenant admin panel settings through the setting manager: the login image
 * path, the roles allowed to edit user signatures, and a mobile number regex. Updates go through
 * UpdateAdminPanelSettingsAsync, which first settles the login image by a reset, a new upload or
 * keeping the current path, and then writes the roles and the regex. A new image is uploaded,
 * recorded as a file entry, and the Id of that entry is used to build the stored path. The
 * class-level policy applies to every public method, reads included.
 */
using gardenor.lims.filemanagement;
using gardenor.lims.filemanagement.Files;
using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;
using gardenor.lims.adminpanel.Settings;
using Volo.Abp.Content;
using Volo.Abp.SettingManagement;

namespace gardenor.lims.adminpanel.Settings.Adminpanel {
  [Authorize("Adminpanel.UpdateLoginImage")]
  public class AdminpanelSettingsAppService :
    adminpanelAppService,
    IAdminpanelSettingsAppService {
    private readonly ISettingManager SettingManager;
    private readonly IFilesAppService FilesAppService;

    public AdminpanelSettingsAppService(ISettingManager settingManager,
        IFilesAppService filesAppService) {
      SettingManager = settingManager;
      FilesAppService = filesAppService;
    }

    /// <summary>
    /// Get Login Image settings
    /// </summary>
    public async Task<string> GetLoginImagePathAsync() {
      return await SettingManager.GetOrNullForCurrentTenantAsync("adminpanel.LoginImagePath");
    }

    /// <summary>
    /// Get User Signature Roles settings
    /// </summary>
    public async Task<string> GetAllowedRolesToEditUserSignatureAsync() {
      return await SettingManager.GetOrNullForCurrentTenantAsync("adminpanel.AllowedRolesToEditUserSignature");
    }
    /// <summary>
    /// Reads the three settings in separate calls, and any setting that is not set comes back as
    /// null in the DTO.
    /// </summary>
    public async Task<AdminpanelSettingsDto> GetAdminPanelSettingsAsync() {
      var imagePath = await SettingManager.GetOrNullForCurrentTenantAsync("adminpanel.LoginImagePath");
      var roles = await SettingManager.GetOrNullForCurrentTenantAsync("adminpanel.AllowedRolesToEditUserSignature");
      var mobileNumberRegex = await SettingManager.GetOrNullForCurrentTenantAsync("adminpanel.MobileNumberRegex");
      return new AdminpanelSettingsDto() { LoginImagePath = imagePath, AllowedRolesToEditUserSignature = roles, MobileNumberRegex = mobileNumberRegex };

    }

    /// <summary>
    /// Update admin panel settings
    /// </summary>
    public async Task UpdateAdminPanelSettingsAsync(IRemoteStreamContent image, bool resetImage, string rolesCommaSeparated, string mobileNumberRegex) {
      // The image is settled first; the roles and regex writes run afterwards whichever image
      // branch was taken.
      await UpdateLoginImageAsync(image, resetImage);
      // A null, empty or whitespace roles string falls back to "admin": "  " stores "admin", while
      // "admin,lab" is stored as given.
      await SettingManager.SetForCurrentTenantAsync("adminpanel.AllowedRolesToEditUserSignature",
        string.IsNullOrWhiteSpace(rolesCommaSeparated) ? "admin" : rolesCommaSeparated);
      // The regex is stored exactly as passed, with no check or default.
      await SettingManager.SetForCurrentTenantAsync("adminpanel.MobileNumberRegex",
        mobileNumberRegex);
    }

    /// <summary>
    /// Starts from the currently stored path, so a call with no reset and no image writes the
    /// existing value back unchanged.
    /// </summary>
    private async Task UpdateLoginImageAsync(IRemoteStreamContent image, bool resetImage) {
      var imagePath = await SettingManager.GetOrNullForCurrentTenantAsync("adminpanel.LoginImagePath");

      // A reset takes precedence over any supplied image: the path is cleared and nothing is
      // uploaded.
      if (resetImage) {
        await SettingManager.SetForCurrentTenantAsync("adminpanel.LoginImagePath", string.Empty);
        return;
      }

      // A null image or one with zero content length skips the upload and keeps the current path.
      if (image != null && image.ContentLength != 0) {
        var uploadedImage = await FilesAppService.Upload(image);

        // The upload result supplies the file name, original name and content type for the file
        // record created here.
        var addedImage = await FilesAppService.CreateAsync(new CreateUpdateFilesDto() {
          FilePath = uploadedImage.FileName,
          OriginalName = uploadedImage.OriginalName,
          ContentType = uploadedImage.ContentType
        });

        // The path is built from the new file record's Id, not from the uploaded file name.
        imagePath = GetImageUrl(addedImage.Id.ToString());
      }



      await SettingManager.SetForCurrentTenantAsync("adminpanel.LoginImagePath",
        imagePath);
    }

  }
}
