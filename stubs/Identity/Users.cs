// Stand-in for ABP's Volo.Abp.Users abstractions (not served by NuGet): a user as other modules
// see it, and the user data that lookups return.
namespace Volo.Abp.Users
{
    public interface IUser
    {
        Guid Id { get; }

        string UserName { get; }

        string Email { get; }
    }

    public interface IUserData
    {
        Guid Id { get; }

        string UserName { get; }

        string Email { get; }
    }

    public class UserData : IUserData
    {
        public Guid Id { get; set; }

        public string UserName { get; set; }

        public string Email { get; set; }

        public UserData(Guid id, string userName, string email)
        {
            Id = id;
            UserName = userName;
            Email = email;
        }

        public UserData(IUserData userData) : this(userData.Id, userData.UserName, userData.Email)
        {
        }
    }

    public static class AbpUserExtensions
    {
        public static IUserData ToAbpUserData(this IUser user) => new UserData(user.Id, user.UserName, user.Email);
    }
}
