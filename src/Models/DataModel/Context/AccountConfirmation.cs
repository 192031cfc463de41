/*
 * Pending confirmation row for one user, keyed by that user's id and removed once the account is
 * confirmed.
 */
namespace Task1API.Models.DataContexts
{
    public class AccountConfirmation
    {
        public int User_Id { get; set; }
        public string ConfirmationCode { get; set; }
    
        public virtual User User { get; set; }
    }
}
