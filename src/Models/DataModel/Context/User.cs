/*
 * Database user entity that extends UserModel with navigations to its optional confirmation, login
 * token and reset rows.
 */
namespace Task1API.Models.DataContexts
{
    using Task1API.Models.ModelClasses;

    public class User : UserModel
    {
        public virtual AccountConfirmation AccountConfirmation { get; set; }
        public virtual Active_Users Active_Users { get; set; }
        public virtual ResetPassword ResetPassword { get; set; }
    }
}
