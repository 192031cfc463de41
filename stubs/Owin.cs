// Stand-in for Katana (Owin, Microsoft.Owin, Microsoft.Owin.Security.OAuth), which is not served here:
// the members that Startup.cs and MyAuthAuthorizationServerProvider.cs call. OwinHttpModule does the work on System.Web.
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Security.OAuth;

namespace Owin
{
    public interface IAppBuilder
    {
        IDictionary<string, object> Properties { get; }
    }

    public static class OAuthAppBuilderExtensions
    {
        /// <summary>
        /// Katana adds the token-server middleware to the pipeline here; this stub only stores the
        /// options in Properties under the type's full name, where OwinHttpModule reads them back.
        /// </summary>
        public static IAppBuilder UseOAuthAuthorizationServer(this IAppBuilder app, OAuthAuthorizationServerOptions options)
        {
            app.Properties[typeof(OAuthAuthorizationServerOptions).FullName] = options;
            return app;
        }

        /// <summary>
        /// This only stores the bearer options as well; Katana would add bearer middleware that
        /// calls this provider, and nothing here ever calls it.
        /// </summary>
        public static IAppBuilder UseOAuthBearerAuthentication(this IAppBuilder app, OAuthBearerAuthenticationOptions options)
        {
            app.Properties[typeof(OAuthBearerAuthenticationOptions).FullName] = options;
            return app;
        }
    }
}

namespace Microsoft.Owin
{
    public struct PathString
    {
        public PathString(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}

namespace Microsoft.Owin.Security.OAuth
{
    public class OAuthAuthorizationServerOptions
    {
        public string AuthenticationType { get; set; } = "Bearer";
        public bool AllowInsecureHttp { get; set; }
        public PathString TokenEndpointPath { get; set; }
        public TimeSpan AccessTokenExpireTimeSpan { get; set; } = TimeSpan.FromMinutes(20);
        public OAuthAuthorizationServerProvider Provider { get; set; }
    }

    public class OAuthAuthorizationServerProvider
    {
        public virtual Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context)
        {
            return Task.FromResult(0);
        }

        public virtual Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context)
        {
            return Task.FromResult(0);
        }
    }

    public class OAuthValidateClientAuthenticationContext
    {
        public bool IsValidated { get; private set; }

        public void Validated()
        {
            IsValidated = true;
        }
    }

    public class OAuthGrantResourceOwnerCredentialsContext
    {
        public OAuthGrantResourceOwnerCredentialsContext(OAuthAuthorizationServerOptions options, string userName, string password)
        {
            Options = options;
            UserName = userName;
            Password = password;
        }

        public OAuthAuthorizationServerOptions Options { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }
        public ClaimsIdentity Identity { get; private set; }
        public string Error { get; private set; }
        public string ErrorDescription { get; private set; }

        public void Validated(ClaimsIdentity identity)
        {
            Identity = identity;
        }

        public void SetError(string error, string errorDescription)
        {
            Error = error;
            ErrorDescription = errorDescription;
        }
    }

    public class OAuthBearerAuthenticationOptions
    {
        public OAuthBearerAuthenticationProvider Provider { get; set; }
    }

    public class OAuthBearerAuthenticationProvider
    {
    }
}
