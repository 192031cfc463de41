// Stand-in for ASP.NET Identity and its Owin glue, which are not served here:
// only the constructors and properties that IdentityConfig.cs uses. Nothing in the site calls them.
using System.Data.Entity;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security.DataProtection;

namespace Microsoft.AspNet.Identity
{
    public interface IUserStore<TUser> where TUser : class
    {
    }

    public class UserManager<TUser> where TUser : class
    {
        /// <summary>
        /// This stub's empty body drops the store. In ASP.NET Identity, this constructor throws
        /// ArgumentNullException on a null store and keeps the store for later calls.
        /// </summary>
        public UserManager(IUserStore<TUser> store)
        {
        }

        public UserValidator<TUser> UserValidator { get; set; }
        public PasswordValidator PasswordValidator { get; set; }
        public DataProtectorTokenProvider<TUser> UserTokenProvider { get; set; }
    }

    public class UserValidator<TUser> where TUser : class
    {
        public UserValidator(UserManager<TUser> manager)
        {
        }

        public bool AllowOnlyAlphanumericUserNames { get; set; }
        public bool RequireUniqueEmail { get; set; }
    }

    public class PasswordValidator
    {
        public int RequiredLength { get; set; }
        public bool RequireNonLetterOrDigit { get; set; }
        public bool RequireDigit { get; set; }
        public bool RequireLowercase { get; set; }
        public bool RequireUppercase { get; set; }
    }
}

namespace Microsoft.AspNet.Identity.EntityFramework
{
    public class IdentityUser
    {
    }

    public class UserStore<TUser> : IUserStore<TUser> where TUser : class
    {
        public UserStore(DbContext context)
        {
        }
    }
}

namespace Microsoft.AspNet.Identity.Owin
{
    public class IdentityFactoryOptions<T>
    {
        public IDataProtectionProvider DataProtectionProvider { get; set; }
    }

    public class DataProtectorTokenProvider<TUser> where TUser : class
    {
        /// <summary>
        /// This stub ignores the protector. The real provider throws ArgumentNullException when the
        /// protector is null, and uses it to protect tokens.
        /// </summary>
        public DataProtectorTokenProvider(IDataProtector protector)
        {
        }
    }
}

namespace Microsoft.Owin.Security.DataProtection
{
    public interface IDataProtectionProvider
    {
        IDataProtector Create(params string[] purposes);
    }

    public interface IDataProtector
    {
    }
}

namespace Microsoft.Owin
{
    public interface IOwinContext
    {
        T Get<T>();
    }
}
