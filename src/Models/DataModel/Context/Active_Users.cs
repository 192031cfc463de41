/*
 * Login token row for one user, keyed by that user's id.
 */
namespace Task1API.Models.DataContexts
{
    public class Active_Users
    {
        public int User_Id { get; set; }
        public string Login_Token { get; set; }
    
        public virtual User User { get; set; }
    }
}
