/*
 * Offers the same account operations under api/secureaccount, backed by its own
 * AccountRepositoryEF and mapping repository results to statuses in the same way. Authorize on the
 * class, and again on Response, demands an authenticated caller, while getConfirmationCode and
 * Register opt out with AllowAnonymous. The details, update, deregister and reset-code actions
 * gate access through isCallersAccount and answer 404 when the caller's userId claim does not
 * match. Response differs from the api/account echo because it takes an untyped body and reads its
 * email field dynamically.
 */
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;
using Task1API.Models.DataContexts;
using Task1API.Models.DataModels.Implementations;
using Task1API.Models.ModelClasses;

namespace Task1API.Controllers
{
    [Authorize]
    [RoutePrefix("api/secureaccount")]
    public class SecureAccountController : ApiController
    {
        AccountRepositoryEF accountRepo;
        public SecureAccountController()
        {
            accountRepo = new AccountRepositoryEF();
        }


        [Authorize]
        [HttpPost]
        [Route("response")]
        public IHttpActionResult Response([FromBody] object value)
        {
            // The body is bound as object, so with the default JSON formatter it arrives as a
            // JSON.NET object. Dynamic access reads its email property, and .Value takes the raw
            // value that is returned to the caller.
            string postdata = ((dynamic)value).email.Value;

            var identity = (System.Security.Claims.ClaimsIdentity)User.Identity;
            string userId = identity.FindFirst(claim => claim.Type == "userId").Value;

            return Ok(postdata);
        }


        [AllowAnonymous]
        [HttpGet]
        [Route("getConfirmationCode")]
        [ResponseType(typeof(string))]
        public IHttpActionResult getConfirmationCode(string email)
        {
            // A result of "alreadyConfirmed" becomes 204 and "userNotFound" becomes 404. Any other
            // string is the confirmation code, returned with 200.
            string response = accountRepo.getAccountConfirmationCodeForUserWithEmail(email);
            if (response == "alreadyConfirmed")
                return StatusCode(HttpStatusCode.NoContent);
            else if (response == "userNotFound")
                return StatusCode(HttpStatusCode.NotFound);
            return Ok(response);
        }


        [HttpGet]
        [Route("getAccountDetails")]
        [ResponseType(typeof(UserModel))]
        public IHttpActionResult GetAccountDetails(string email)
        {

            UserModel user = accountRepo.getAccountDetailsWithEmail(email);
            // Requires both a found record and a match with the caller's claim; either failure
            // produces the same 404.
            if (user != null && isCallersAccount(user.Id))
            {
                return Ok(user);
            }
            return NotFound();

        }

        [HttpGet]
        [Route("getAccountDetails/{id}")]
        [ResponseType(typeof(UserModel))]
        public IHttpActionResult GetAccountDetails(int id)
        {
            UserModel user = accountRepo.getAccountDetailsWithId(id);
            // The lookup runs before the ownership check, but the response is 404 unless both
            // succeed.
            if (user != null && isCallersAccount(id))
            {
                return Ok(user);
            }
            return NotFound();

        }






        [AllowAnonymous]
        [HttpPost]
        [ResponseType(typeof(string))]
        [Route("register")]
        public IHttpActionResult Register(UserModel user)
        {
            // Invalid bodies stop here with 400, and the repository is never called for them.
            if (ModelState.IsValid)
            {
                if (accountRepo.registerAccount(user))
                {
                    // Runs only after registration succeeds. A null code is answered with 500 even
                    // though the account row has already been written.
                    string code = accountRepo.generateAndSaveAccountConfirmationCodeForEmail(user.Email);
                    if (code != null)
                        return Ok(code);
                    return InternalServerError();
                }
                else
                    return InternalServerError();
            }
            else
            {
                return BadRequest();
            }
        }


        [HttpPut]
        [Route("update")]
        public IHttpActionResult Update(UserModel user)
        {
            if (ModelState.IsValid)
            {
                // The id checked is the one in the request body, so updateAccount runs only when
                // the body names the caller's own account.
                if (!isCallersAccount(user.Id))
                    return NotFound();
                if (accountRepo.updateAccount(user))
                {
                    return Ok();
                }
                else
                    return InternalServerError();
            }
            else
            {
                return BadRequest();
            }
        }

        [HttpDelete]
        [Route("deRegister/{id}")]
        public IHttpActionResult DeRegister(int id)
        {
            // Validation covers only the bound route id, and deletion additionally requires that
            // id to be the caller's.
            if (ModelState.IsValid)
            {
                if (!isCallersAccount(id))
                    return NotFound();
                if (accountRepo.deleteAccount(id))
                {
                    return Ok();
                }
                else
                    return InternalServerError();
            }
            else
            {
                return BadRequest();
            }
        }


        [HttpPost]
        [ResponseType(typeof(string))]
        [Route("changePassword")]
        public IHttpActionResult ChangePassword(UserModel user)
        {
            // The repository receives user.Code and user.Password and returns "ok", "error" or
            // another value, which map to 200 with the password echoed, 500, or 404.
            string result = accountRepo.changePassword(user.Code, user.Password);
            if (result == "ok")
                return Ok(user.Password);
            else if (result == "error")
                return StatusCode(HttpStatusCode.InternalServerError);
            else
                return NotFound();
        }

        [HttpGet]
        [Route("isEmailValidAndAvailable")]
        public IHttpActionResult isEmailValidAndAvailable(string email)
        {
            // The registration lookup happens only for valid addresses, so an invalid one yields
            // {valid:false} with no available field.
            if (accountRepo.isValidEmailAddress(email))
                if (accountRepo.isAccountAlreadyRegisteredWithEmail(email))
                    return Json(new { valid = true, available = false });
                else
                    return Json(new { valid = true, available = true });
            else
                return Json(new { valid = false });
        }

        [HttpPost]
        [ResponseType(typeof(string))]
        [Route("confirmAccount")]
        public IHttpActionResult confirmAccount([FromBody]string code)
        {
            // Any false result from confirmAccountWithCode is reported as 404.
            if (accountRepo.confirmAccountWithCode(code))
            {
                return Ok();
            }
            return NotFound();
        }

        [HttpGet]
        [ResponseType(typeof(string))]
        [Route("GetResetPasswordCode")]
        public IHttpActionResult GetResetPasswordCode(string email)
        {
            // The email's user id must equal the caller's claim before a reset code is requested,
            // and an "invalidEmail" answer maps to 404.
            if (!isCallersAccount(accountRepo.getUserIdWithEmail(email)))
                return NotFound();
            string code = accountRepo.getResetPasswordCodeForUserWithEmail(email);
            if (code == "invalidEmail")
                return NotFound();
            else
                return Ok(code);
        }

        /// <summary>
        /// Casts the principal's identity to ClaimsIdentity and compares its userId claim string
        /// with id.ToString(), so claim "7" matches 7.
        /// </summary>
        bool isCallersAccount(int id)
        {
            var identity = (System.Security.Claims.ClaimsIdentity)User.Identity;
            return identity.FindFirst(claim => claim.Type == "userId").Value == id.ToString();
        }


    }
}
