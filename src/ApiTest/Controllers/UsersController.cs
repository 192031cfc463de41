/*
 * Exposes user records over Web API and hands every action to a UserRepositoryEF that the
 * constructor creates. The two GET routes return strings built by the repository: GetAllUsers
 * wraps its string in Ok, while GetUser returns its string directly as the response body. Post,
 * Put and Delete turn the repository's boolean result into 200 when it is true and 500 when it is
 * false.
 */
using System.Net.Http;
using System.Web.Http;
using Task1API.Models.DataModels.Implementations;
using Task1API.Models.DataContexts;
using Newtonsoft.Json;
using System.Web;

namespace Task1API.Controllers
{
    public class UsersController : ApiController
    {
        UserRepositoryEF userData;
        public UsersController()
        {
            userData = new UserRepositoryEF();
        }

        [HttpGet]
        [Route("api/users/getUsers")]
        public IHttpActionResult GetAllUsers()
        {
            return Ok(userData.getAllUsersAsString());
        }

        [HttpGet]
        [Route("api/users/getUser/{id}")]
        public string GetUser(int id)
        {
            return userData.getUserAsString(id);
        }

        [HttpPost]
        public IHttpActionResult Post(User user)
        {
            if (userData.saveUser(user))
            {
                return Ok();
            }
            return InternalServerError();
        }

        [HttpPut]
        public IHttpActionResult Put(User user)
        {
            if (userData.updateUser(user))
            {
                return Ok();
            }
            return InternalServerError();
        }

        [HttpDelete]
        public IHttpActionResult Delete(int id)
        {
            if (userData.deleteUser(id))
            {
                return Ok();
            }
            return InternalServerError();
        }
    }
}
