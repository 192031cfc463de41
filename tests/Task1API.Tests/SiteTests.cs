/*
 * Checks the MVC home page and the Web API help page without a web server, by creating controllers
 * and reading their action results directly. The help page test builds its own configuration,
 * registering the API and then the help page settings, before initializing it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Web.Http.Description;
using System.Web.Mvc;
using Task1API.Areas.HelpPage;
using Task1API.Areas.HelpPage.Controllers;
using Task1API.Controllers;
using Task1API.Models.DataContexts;
using Xunit;

namespace Task1API.Tests
{
    public class SiteTests
    {
        static SiteTests()
        {
            // Mono's System.Web turns the configuration system over to machine.config once the help page has run:
            // Entity Framework reads this assembly's App.config first.
            new Task1DatabaseEntities().Database.Connection.Dispose();
        }

        [Fact]
        public void HomePageIsTitledHomePage()
        {
            // Index is expected to return a view whose ViewBag.Title is Home Page.
            ViewResult view = (ViewResult)new HomeController().Index();
            Assert.Equal("Home Page", view.ViewBag.Title);
        }

        [Fact]
        public void HelpPageListsTheApiAndShowsOneWithItsSamples()
        {
            HttpConfiguration config = new HttpConfiguration();
            WebApiConfig.Register(config);
            HelpPageConfig.Register(config);
            // This must run before the help controller reads the configuration, because
            // initialization finishes the setup, attribute routes included, that the API explorer
            // describes.
            config.EnsureInitialized();
            HelpController help = new HelpController(config);

            IEnumerable<string> paths = ((IEnumerable<ApiDescription>)((ViewResult)help.Index()).Model).Select(api => api.RelativePath);
            Assert.Contains("api/account/register", paths);
            Assert.Contains("api/secureaccount/register", paths);
            Assert.Contains("api/users/getUsers", paths);

            // An API is named by its HTTP method and relative path, with slashes turned into
            // dashes; an unknown name gives HttpNotFoundResult.
            ViewResult register = (ViewResult)help.Api("POST-api-account-register");
            Assert.Equal("api/account/register", ((ApiDescription)register.Model).RelativePath);
            IDictionary<MediaTypeHeaderValue, object> samples = register.ViewBag.Samples;
            // Calling ToString on the sample stored for application/bson gives its text.
            Assert.Equal("Binary JSON content. See http://bsonspec.org for details.", samples[new MediaTypeHeaderValue("application/bson")].ToString());
            Assert.IsType<HttpNotFoundResult>(help.Api("GET-api-nothing"));
        }
    }
}
