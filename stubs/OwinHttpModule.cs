// Stand-in for Katana's System.Web host (Microsoft.Owin.Host.SystemWeb), which is not served here.
// Runs the startup class named in appSetting owin:AppStartup once, then answers the OAuth token endpoint
// and turns a valid bearer token into the request's user.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Security.Claims;
using System.Threading;
using System.Web;
using System.Web.Compilation;
using System.Web.Script.Serialization;
using System.Web.Security;
using Microsoft.Owin.Security.OAuth;
using Owin;

namespace Microsoft.Owin.Host.SystemWeb
{
    public class OwinHttpModule : IHttpModule
    {
        const string Purpose = "OAuth bearer token";
        static readonly object startLock = new object();
        static AppBuilder app;

        class AppBuilder : IAppBuilder
        {
            public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

            public T Get<T>()
            {
                object value;
                return Properties.TryGetValue(typeof(T).FullName, out value) ? (T)value : default(T);
            }
        }

        public void Init(HttpApplication application)
        {
            lock (startLock)
            {
                if (app == null)
                {
                    AppBuilder builder = new AppBuilder();
                    Type startup = BuildManager.GetType(ConfigurationManager.AppSettings["owin:AppStartup"], true);
                    startup.GetMethod("Configuration").Invoke(Activator.CreateInstance(startup), new object[] { builder });
                    app = builder;
                }
            }
            application.AuthenticateRequest += (sender, e) => Authenticate(((HttpApplication)sender).Context);
        }

        public void Dispose()
        {
        }

        void Authenticate(HttpContext context)
        {
            OAuthAuthorizationServerOptions server = app.Get<OAuthAuthorizationServerOptions>();
            HttpRequest request = context.Request;
            if (server != null && request.HttpMethod == "POST" && (server.AllowInsecureHttp || request.IsSecureConnection)
                && string.Equals(request.Path, server.TokenEndpointPath.Value, StringComparison.OrdinalIgnoreCase))
            {
                Token(context, server);
                return;
            }
            string header = request.Headers["Authorization"];
            if (server != null && app.Get<OAuthBearerAuthenticationOptions>() != null
                && header != null && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                // Katana's bearer middleware runs the token through its provider hooks before
                // accepting it; here the provider is ignored, and any token that decrypts and is
                // unexpired becomes the user.
                ClaimsIdentity identity = Unprotect(header.Substring(7).Trim());
                if (identity != null)
                {
                    context.User = Thread.CurrentPrincipal = new ClaimsPrincipal(identity);
                }
            }
        }

        static void Token(HttpContext context, OAuthAuthorizationServerOptions server)
        {
            OAuthValidateClientAuthenticationContext client = new OAuthValidateClientAuthenticationContext();
            server.Provider.ValidateClientAuthentication(client).Wait();
            object answer;
            int status = 400;
            // Katana's token endpoint also handles other grants, such as client_credentials and
            // refresh_token, through the provider; this stub accepts only grant_type=password and
            // answers unsupported_grant_type to the rest.
            if (context.Request.Form["grant_type"] != "password")
            {
                answer = new { error = "unsupported_grant_type" };
            }
            else if (!client.IsValidated)
            {
                answer = new { error = "invalid_client" };
            }
            else
            {
                OAuthGrantResourceOwnerCredentialsContext grant = new OAuthGrantResourceOwnerCredentialsContext(
                    server, context.Request.Form["username"], context.Request.Form["password"]);
                server.Provider.GrantResourceOwnerCredentials(grant).Wait();
                if (grant.Identity != null)
                {
                    status = 200;
                    answer = new
                    {
                        access_token = Protect(grant.Identity, DateTime.UtcNow + server.AccessTokenExpireTimeSpan),
                        token_type = "bearer",
                        expires_in = (long)server.AccessTokenExpireTimeSpan.TotalSeconds
                    };
                }
                else
                {
                    answer = new { error = grant.Error ?? "invalid_grant", error_description = grant.ErrorDescription };
                }
            }
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.Write(new JavaScriptSerializer().Serialize(answer));
            context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Katana serializes a whole authentication ticket, including its properties and each
        /// claim's issuer and value type; this stub writes only the expiry ticks, the
        /// authentication type and claim type/value pairs, so its tokens and Katana's cannot be
        /// read by each other.
        /// </summary>
        static string Protect(ClaimsIdentity identity, DateTime expires)
        {
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(expires.Ticks);
                writer.Write(identity.AuthenticationType);
                foreach (Claim claim in identity.Claims)
                {
                    writer.Write(claim.Type);
                    writer.Write(claim.Value);
                }
            }
            return HttpServerUtility.UrlTokenEncode(MachineKey.Protect(stream.ToArray(), Purpose));
        }

        static ClaimsIdentity Unprotect(string token)
        {
            try
            {
                MemoryStream stream = new MemoryStream(MachineKey.Unprotect(HttpServerUtility.UrlTokenDecode(token), Purpose));
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    if (new DateTime(reader.ReadInt64()) < DateTime.UtcNow)
                    {
                        return null;
                    }
                    ClaimsIdentity identity = new ClaimsIdentity(reader.ReadString());
                    while (stream.Position < stream.Length)
                    {
                        identity.AddClaim(new Claim(reader.ReadString(), reader.ReadString()));
                    }
                    return identity;
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
