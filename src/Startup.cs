/*
 * Configures the OWIN pipeline. The OAuth authorization server issues bearer tokens at
 * /api/account/token through MyAuthAuthorizationServerProvider, and the tokens expire after one
 * day. Bearer authentication is then registered to read those tokens on incoming requests.
 */
using Microsoft.Owin;
using Microsoft.Owin.Security.OAuth;
using Owin;
using System;
using System.Web.Http;
using Task1API.Models.DataContexts;
using Task1API.Models.DataModels.Implementations;
using Task1API.Providers;

namespace Task1API {
    public class Startup {
        public void Configuration(IAppBuilder app) {
            OAuthAuthorizationServerOptions oAuthServerOptions = new OAuthAuthorizationServerOptions() {
                AllowInsecureHttp = true,
                TokenEndpointPath = new Microsoft.Owin.PathString("/api/account/token"),
                AccessTokenExpireTimeSpan = TimeSpan.FromDays(1),
                Provider = new MyAuthAuthorizationServerProvider()
            };

            // Token Generation
            app.UseOAuthAuthorizationServer(oAuthServerOptions);
            // Registered after the authorization server, so requests carrying a token issued above
            // are authenticated with its claims.
            app.UseOAuthBearerAuthentication(new OAuthBearerAuthenticationOptions() {
                Provider = new OAuthBearerAuthenticationProvider()
            });
        }

    }
}
