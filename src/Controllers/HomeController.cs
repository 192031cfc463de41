/*
 * Serves the MVC home page view and sets its title through ViewBag.
 */
using System.Web.Mvc;

namespace Task1API.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            ViewBag.Title = "Home Page";

            return View();
        }
    }
}
