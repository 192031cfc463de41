/*
 * Outstanding password reset code for one user, keyed by user id and deleted once used.
 */
namespace Task1API.Models.DataContexts
{
    public class ResetPassword
    {
        public int User_Id { get; set; }
        public string ResetCode { get; set; }
    
        public virtual User User { get; set; }
    }
}
