/*
 * Builds the ASP.NET Identity user manager for IdentityUser records. The records are stored
 * through a UserStore over the Task1DatabaseEntities context that the OWIN context holds for the
 * request. Create attaches the username and password rules. It attaches a token provider only when
 * the host supplies data protection.
 */
using System.Data.Entity;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Task1API.Models;
using Task1API.Models.DataContexts;

namespace Task1API
{
    // Configure the application user manager used in this application. UserManager is defined in ASP.NET Identity and is used by the application.
    public class ApplicationUserManager : UserManager<IdentityUser>
    {
        public ApplicationUserManager(IUserStore<IdentityUser> store)
            : base(store)
        {
        }

        public static ApplicationUserManager Create(IdentityFactoryOptions<ApplicationUserManager> options, IOwinContext context)
        {
            // context.Get returns the context already registered on the OWIN context, so the store
            // and any other component of the request share one unit of work.
            var manager = new ApplicationUserManager(new UserStore<IdentityUser>(context.Get<Task1DatabaseEntities>()));
            // Configure validation logic for usernames
            manager.UserValidator = new UserValidator<IdentityUser>(manager)
            {
                AllowOnlyAlphanumericUserNames = false,
                RequireUniqueEmail = true
            };

            // Configure validation logic for passwords
            manager.PasswordValidator = new PasswordValidator
            {
                RequiredLength = 6,
                RequireNonLetterOrDigit = true,
                RequireDigit = true,
                RequireLowercase = true,
                RequireUppercase = true,
            };

            var dataProtectionProvider = options.DataProtectionProvider;
            // Without a data protection provider no token provider is set, so tokens for password
            // reset or email confirmation cannot be generated.
            if (dataProtectionProvider != null)
            {
                // The purpose string scopes the protector, so a token can be read back only by a
                // protector created with the same purpose.
                manager.UserTokenProvider = 
                    new DataProtectorTokenProvider<IdentityUser>(dataProtectionProvider.Create("ASP.NET Identity"));
            }
            return manager;
        }
    }
}
