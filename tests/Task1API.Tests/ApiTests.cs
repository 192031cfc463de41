/*
 * Exercises the account, secure-account and users endpoints end to end, and also the sign-in
 * provider. Each test gets its own instance, so the constructor builds a new database folder, an
 * in-memory server and a signed-in principal with userId 1. Tests that need an anonymous caller
 * replace that principal. Send turns an object into a JSON request; Text also requires a 200 reply
 * and strips the quotes of a JSON string. Parallel runs are turned off because the data directory
 * is AppDomain-wide, so a parallel test would point it at its own database.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Web.Http;
using Microsoft.Owin.Security.OAuth;
using Newtonsoft.Json;
using Task1API.Providers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Task1API.Tests
{
    // The API endpoints through Web API's own pipeline, as WebApiConfig joins it, on a fresh SQLite database made from schema.sql.
    public class ApiTests : IDisposable
    {
        /// <summary>
        /// Requests go straight into the HttpServer and never touch the network; disposing the
        /// client also disposes that server.
        /// </summary>
        readonly HttpClient client;

        public ApiTests()
        {
            // A fresh folder per test keeps each test's rows apart, so the ids the tests expect
            // hold in every test: 1 for the first account, 2 for the second.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            // DataDirectory is the value that a connection string's |DataDirectory| expands to, so
            // a database configured that way opens the file made below.
            AppDomain.CurrentDomain.SetData("DataDirectory", folder);
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + Path.Combine(folder, "Task1Database.sqlite")))
            {
                connection.Open();
                // schema.sql is read from the working directory. SQLite creates the file on Open,
                // and the whole script runs as one command.
                new SQLiteCommand(File.ReadAllText("schema.sql"), connection).ExecuteNonQuery();
            }
            HttpConfiguration config = new HttpConfiguration();
            // Register fills a blank configuration with the app's own routes and settings;
            // HttpServer finishes initializing it on the first request.
            WebApiConfig.Register(config);
            client = new HttpClient(new HttpServer(config)) { BaseAddress = new Uri("http://localhost/") };
            // Default caller for every test. The non-empty authentication type makes the identity
            // count as authenticated, and userId 1 is the account each test registers first.
            Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity(
                new[] { new Claim("userId", "1"), new Claim("email", "ann@example.com") }, "Bearer"));
        }

        public void Dispose()
        {
            client.Dispose();
        }

        /// <summary>
        /// A null body sends no content. Otherwise Json.NET writes the body, so a string such as a
        /// code goes out as a quoted JSON string. .Result blocks until the in-memory server
        /// answers.
        /// </summary>
        HttpResponseMessage Send(HttpMethod method, string path, object body = null)
        {
            HttpRequestMessage request = new HttpRequestMessage(method, path);
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            return client.SendAsync(request).Result;
        }

        string Text(HttpMethod method, string path, object body = null)
        {
            HttpResponseMessage response = Send(method, path, body);
            // A reply without content reads as empty text; the body then serves as the failure
            // message when the status isn't 200.
            string text = response.Content == null ? "" : response.Content.ReadAsStringAsync().Result;
            Assert.True(response.StatusCode == HttpStatusCode.OK, text);
            // Strips the quotes of a JSON string, so "\"ok\"" gives ok. JSON objects start with a
            // brace, so they pass through unchanged.
            return text.Trim('"');
        }

        /// <summary>
        /// Posts a complete, valid registration to api/{account}/register, where account is
        /// "account" or "secureaccount", and returns the body, which the tests treat as the
        /// confirmation code.
        /// </summary>
        string Register(string account, string email)
        {
            return Text(HttpMethod.Post, "api/" + account + "/register",
                new { First_Name = "Ann", Last_Name = "Lee", Email = email, Password = "secret" });
        }

        [Fact]
        public void RegisterGivesTheConfirmationCodeAndRefusesAMissingField()
        {
            // Anonymous caller: registering and fetching a confirmation code are expected to work
            // without sign-in.
            Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity());
            long before = DateTime.Now.Ticks;
            string code = Register("account", "ann@example.com");
            // Fails when the code after its first character parses as a tick count inside the
            // registration window, for example one letter followed by DateTime.Now.Ticks.
            Assert.False(long.TryParse(code.Substring(1), out long ticks) && ticks >= before && ticks <= DateTime.Now.Ticks, "the code comes from the clock");
            Assert.Equal(code, Text(HttpMethod.Get, "api/account/getConfirmationCode?email=ann@example.com"));
            // A missing Last_Name, and then a malformed email, must each be refused with 400
            // rather than stored.
            Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Post, "api/account/register",
                new { First_Name = "Bob", Email = "bob@example.com", Password = "secret" }).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Post, "api/account/register",
                new { First_Name = "Bob", Last_Name = "Ray", Email = "not an email", Password = "secret" }).StatusCode);
        }

        [Fact]
        public void ConfirmAccountUsesTheCodeOnce()
        {
            string code = Register("account", "ann@example.com");
            // An email with no account and a code that was never issued both give 404.
            Assert.Equal(HttpStatusCode.NotFound, Send(HttpMethod.Get, "api/account/getConfirmationCode?email=bob@example.com").StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, Send(HttpMethod.Post, "api/account/confirmAccount", "unknown").StatusCode);
            Text(HttpMethod.Post, "api/account/confirmAccount", code);
            // Uses Send rather than Text: after confirmation the code is gone, and the lookup
            // answers 204 with no body.
            Assert.Equal(HttpStatusCode.NoContent, Send(HttpMethod.Get, "api/account/getConfirmationCode?email=ann@example.com").StatusCode);
            // The same code cannot confirm an account twice.
            Assert.Equal(HttpStatusCode.NotFound, Send(HttpMethod.Post, "api/account/confirmAccount", code).StatusCode);
        }

        [Fact]
        public void AccountDetailsAreFoundByEmailAndByIdForTheCallerOnly()
        {
            Register("account", "ann@example.com");
            Register("account", "bob@example.com");
            // The caller (userId 1) is Ann, the first account registered, so her details come back
            // both by email and by id.
            Assert.Contains("\"Id\":1", Text(HttpMethod.Get, "api/account/getAccountDetails?email=ann@example.com"));
            Assert.Contains("ann@example.com", Text(HttpMethod.Get, "api/account/getAccountDetails/1"));
            Assert.Equal(HttpStatusCode.NotFound, Send(HttpMethod.Get, "api/account/getAccountDetails?email=cid@example.com").StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, Send(HttpMethod.Get, "api/account/getAccountDetails/3").StatusCode);
            // Bob exists as id 2 but isn't the caller, so his details are hidden behind the same
            // 404 that a missing account gets.
            Assert.Equal(HttpStatusCode.NotFound, Send(HttpMethod.Get, "api/account/getAccountDetails?email=bob@example.com").StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, Send(HttpMethod.Get, "api/account/getAccountDetails/2").StatusCode);
        }

        [Fact]
        public void UpdateChangesTheCallersDetails()
        {
            Register("account", "ann@example.com");
            Register("account", "bob@example.com");
            // Updating another account's Id is refused with 404.
            Assert.Equal(HttpStatusCode.NotFound, Send(HttpMethod.Put, "api/account/update",
                new { Id = 2, First_Name = "Bob", Last_Name = "Ray", Email = "bob@example.com", Password = "taken" }).StatusCode);
            // Ann may change her own email; the lookup by the new address shows that the row
            // changed.
            Text(HttpMethod.Put, "api/account/update",
                new { Id = 1, First_Name = "Anna", Last_Name = "Lee", Email = "anna@example.com", Password = "secret" });
            Assert.Contains("\"First_Name\":\"Anna\"", Text(HttpMethod.Get, "api/account/getAccountDetails?email=anna@example.com"));
        }

        [Fact]
        public void DeRegisterRemovesTheCallerAndItsCodes()
        {
            string code = Register("account", "ann@example.com");
            Register("account", "bob@example.com");
            // Only the caller may deregister, so Bob's id gives 404.
            Assert.Equal(HttpStatusCode.NotFound, Send(HttpMethod.Delete, "api/account/deRegister/2").StatusCode);
            // Fetched before the delete so that it can be tried afterwards.
            string resetCode = Text(HttpMethod.Get, "api/account/GetResetPasswordCode?email=ann@example.com");
            Text(HttpMethod.Delete, "api/account/deRegister/1");
            // After the delete, the account, its confirmation code and its reset code are all
            // gone.
            Assert.Equal(HttpStatusCode.NotFound, Send(HttpMethod.Get, "api/account/getAccountDetails/1").StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, Send(HttpMethod.Post, "api/account/confirmAccount", code).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, Send(HttpMethod.Post, "api/account/changePassword", new { Code = resetCode, Password = "again" }).StatusCode);
            // Deleting the same id again is expected to answer 500.
            Assert.Equal(HttpStatusCode.InternalServerError, Send(HttpMethod.Delete, "api/account/deRegister/1").StatusCode);
        }

        [Fact]
        public void ResetCodeIsReusedUntilChangePasswordConsumesIt()
        {
            Register("account", "ann@example.com");
            string code = Text(HttpMethod.Get, "api/account/GetResetPasswordCode?email=ann@example.com");
            // Until it is used, asking again returns the same reset code.
            Assert.Equal(code, Text(HttpMethod.Get, "api/account/GetResetPasswordCode?email=ann@example.com"));
            Assert.Equal(HttpStatusCode.NotFound, Send(HttpMethod.Get, "api/account/GetResetPasswordCode?email=bob@example.com").StatusCode);
            Register("account", "bob@example.com");
            // Bob now exists but isn't the caller, so the answer stays 404.
            Assert.Equal(HttpStatusCode.NotFound, Send(HttpMethod.Get, "api/account/GetResetPasswordCode?email=bob@example.com").StatusCode);
            // changePassword answers with the new password, and a second use of the same code
            // fails.
            Assert.Equal("changed", Text(HttpMethod.Post, "api/account/changePassword", new { Code = code, Password = "changed" }));
            Assert.Equal(HttpStatusCode.NotFound, Send(HttpMethod.Post, "api/account/changePassword", new { Code = code, Password = "again" }).StatusCode);
            Assert.Contains("\"Password\":\"changed\"", Text(HttpMethod.Get, "api/account/getAccountDetails/1"));
            // Once the code is consumed, the next request issues a different one.
            Assert.NotEqual(code, Text(HttpMethod.Get, "api/account/GetResetPasswordCode?email=ann@example.com"));
        }

        [Fact]
        public void EmailCheckTellsValidityAndAvailability()
        {
            Register("account", "ann@example.com");
            // Exact JSON: a well-formed email also reports availability, which is false when the
            // address is taken; a malformed one reports only valid:false, with no available key.
            Assert.Equal("{\"valid\":true,\"available\":false}", Text(HttpMethod.Get, "api/account/isEmailValidAndAvailable?email=ann@example.com"));
            Assert.Equal("{\"valid\":true,\"available\":true}", Text(HttpMethod.Get, "api/account/isEmailValidAndAvailable?email=bob@example.com"));
            Assert.Equal("{\"valid\":false}", Text(HttpMethod.Get, "api/account/isEmailValidAndAvailable?email=bob"));
        }

        [Fact]
        public void EchoEndpointsAnswer()
        {
            // The response endpoint echoes the email and the password joined by a space.
            Assert.Equal("ann@example.com secret", Text(HttpMethod.Post, "api/account/response", new { Email = "ann@example.com", Password = "secret" }));
            Assert.Equal("ok", Text(HttpMethod.Get, "api/account/getresponse"));
            // For data=x, getresponsedata answers with a fixed person named Jane.
            Assert.Contains("\"First_Name\":\"Jane\"", Text(HttpMethod.Get, "api/account/getresponsedata?data=x"));
            Assert.Equal("bob@example.com", Text(HttpMethod.Post, "api/secureaccount/response", new { email = "bob@example.com" }));
        }

        [Fact]
        public void SecureAccountOffersTheSameEndpoints()
        {
            // Runs the register, confirm, details, reset and deregister flow under the
            // secureaccount route, with the same caller rules as account.
            string code = Register("secureaccount", "ann@example.com");
            Assert.Equal(code, Text(HttpMethod.Get, "api/secureaccount/getConfirmationCode?email=ann@example.com"));
            Text(HttpMethod.Post, "api/secureaccount/confirmAccount", code);
            Assert.Contains("ann@example.com", Text(HttpMethod.Get, "api/secureaccount/getAccountDetails/1"));
            Register("secureaccount", "bob@example.com");
            // Bob is id 2 and not the caller, so both his reset code and his deletion give 404.
            Assert.Equal(HttpStatusCode.NotFound, Send(HttpMethod.Get, "api/secureaccount/GetResetPasswordCode?email=bob@example.com").StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, Send(HttpMethod.Delete, "api/secureaccount/deRegister/2").StatusCode);
            Text(HttpMethod.Delete, "api/secureaccount/deRegister/1");
            Assert.Equal(HttpStatusCode.NotFound, Send(HttpMethod.Get, "api/secureaccount/getAccountDetails?email=ann@example.com").StatusCode);
        }

        [Fact]
        public void UsersApiStoresReadsUpdatesAndDeletes()
        {
            // Anonymous caller: the users endpoints are expected to work without sign-in and
            // without the caller-only checks.
            Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity());
            // The two posts create ids 1 and 2 in order, and the reads, update and delete below
            // rely on that.
            Text(HttpMethod.Post, "api/users", new { First_Name = "Ann", Last_Name = "Lee", Email = "ann@example.com", Password = "secret" });
            Text(HttpMethod.Post, "api/users", new { First_Name = "Bob", Last_Name = "Ray", Email = "bob@example.com", Password = "secret" });
            Assert.Contains("bob@example.com", Text(HttpMethod.Get, "api/users/getUsers"));
            Assert.Contains("bob@example.com", Text(HttpMethod.Get, "api/users/getUser/2"));
            // PUT picks the row by the Id in the body.
            Text(HttpMethod.Put, "api/users", new { Id = 2, First_Name = "Bobby", Last_Name = "Ray", Email = "bob@example.com", Password = "secret" });
            Assert.Contains("Bobby", Text(HttpMethod.Get, "api/users/getUser/2"));
            Text(HttpMethod.Delete, "api/users/1");
            Assert.DoesNotContain("ann@example.com", Text(HttpMethod.Get, "api/users/getUsers"));
            // A second delete of a removed id is expected to answer 500.
            Assert.Equal(HttpStatusCode.InternalServerError, Send(HttpMethod.Delete, "api/users/1").StatusCode);
        }

        [Fact]
        public void SignInGrantsTheUserClaimsOnlyForTheRightPassword()
        {
            Register("account", "ann@example.com");
            // Calls the provider directly with default options, bypassing the HTTP pipeline; the
            // account made above has userId 1.
            OAuthAuthorizationServerOptions options = new OAuthAuthorizationServerOptions();
            OAuthGrantResourceOwnerCredentialsContext granted = new OAuthGrantResourceOwnerCredentialsContext(options, "ann@example.com", "secret");
            new MyAuthAuthorizationServerProvider().GrantResourceOwnerCredentials(granted).Wait();
            // With the right password, the identity carries the user's id and email under the same
            // claim names that the constructor's principal uses.
            Assert.Equal("1", granted.Identity.FindFirst("userId").Value);
            Assert.Equal("ann@example.com", granted.Identity.FindFirst("email").Value);
            OAuthGrantResourceOwnerCredentialsContext refused = new OAuthGrantResourceOwnerCredentialsContext(options, "ann@example.com", "wrong");
            new MyAuthAuthorizationServerProvider().GrantResourceOwnerCredentials(refused).Wait();
            // With a wrong password there is no identity, and the OAuth error is invalid_grant.
            Assert.Null(refused.Identity);
            Assert.Equal("invalid_grant", refused.Error);
        }

        [Fact]
        public void ProtectedEndpointsRefuseAnAnonymousCall()
        {
            Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity());
            // With no authenticated caller, both echo endpoints refuse with 401.
            Assert.Equal(HttpStatusCode.Unauthorized, Send(HttpMethod.Get, "api/account/getresponse").StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, Send(HttpMethod.Post, "api/secureaccount/response", new { email = "ann@example.com" }).StatusCode);
            // getConfirmationCode isn't protected: it answers 404 only because no account exists
            // yet.
            Assert.Equal(HttpStatusCode.NotFound, Send(HttpMethod.Get, "api/account/getConfirmationCode?email=ann@example.com").StatusCode);
            // Registration under secureaccount must still succeed anonymously; otherwise Text
            // fails the test.
            Register("secureaccount", "ann@example.com");
        }
    }
}
