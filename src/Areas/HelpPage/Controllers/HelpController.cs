/*
 * Serves the Web API help pages as MVC actions. The index passes every API description from the
 * Web API explorer to its view. The detail action finds the first description whose GetFriendlyId
 * equals apiId and passes it to its view, along with the media-type samples stored on the
 * configuration.
 */
using System.Linq;
using System.Web.Http;
using System.Web.Http.Description;
using System.Web.Mvc;

namespace Task1API.Areas.HelpPage.Controllers
{
    /// <summary>
    /// The controller that will handle requests for the help page.
    /// </summary>
    public class HelpController : Controller
    {
        /// <summary>
        /// The parameterless constructor uses the global Web API configuration, so the pages
        /// describe the running API; the second constructor takes any configuration.
        /// </summary>
        public HelpController()
            : this(GlobalConfiguration.Configuration)
        {
        }

        public HelpController(HttpConfiguration config)
        {
            Configuration = config;
        }

        public HttpConfiguration Configuration { get; private set; }

        public ActionResult Index()
        {
            return View(Configuration.Services.GetApiExplorer().ApiDescriptions);
        }

        public ActionResult Api(string apiId)
        {
            ApiDescription apiDescription = Configuration.Services.GetApiExplorer().ApiDescriptions
                .FirstOrDefault(api => api.GetFriendlyId() == apiId);
            // An apiId that matches no description gives a 404 rather than an empty view.
            if (apiDescription == null)
            {
                return HttpNotFound();
            }
            ViewBag.Samples = Configuration.GetSamples();
            return View(apiDescription);
        }
    }
}
