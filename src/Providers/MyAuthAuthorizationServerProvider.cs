/*
 * Provides the OAuth callbacks for the token endpoint. Clients are accepted without checks. The
 * resource owner grant authenticates the username as an email against the database and issues an
 * identity that carries the user's id and email.
 */
using Microsoft.Owin.Security.OAuth;
using System.Security.Claims;
using System.Threading.Tasks;
using Task1API.Models;
using Task1API.Models.DataModels.Implementations;
using Task1API.Models.DataModels.Interfaces;

namespace Task1API.Providers {
    public class MyAuthAuthorizationServerProvider : OAuthAuthorizationServerProvider {
        public async override Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context)
        {
            // Validates every client without reading a client id or secret.
            context.Validated();
        }

        public override async Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context) { 
            ClaimsIdentity claimsId = new ClaimsIdentity(context.Options.AuthenticationType);
            // A new repository, with its own context, is created for each token request.
            AccountRepositoryEF accountRepo = new AccountRepositoryEF();
            int userId = -1;

            // -1 is the repository's not-found value. Any other result is a real user id that is
            // placed in the token's claims.
            if ((userId = accountRepo.Authenticate(context.UserName, context.Password)) != -1) {
                claimsId.AddClaim(new Claim("userId", userId.ToString()));
                claimsId.AddClaim(new Claim("email", context.UserName));
                context.Validated(claimsId);
            } else {
                context.SetError("invalid_grant", "The user name or password is incorrect.");
            }
        }
    }
}
