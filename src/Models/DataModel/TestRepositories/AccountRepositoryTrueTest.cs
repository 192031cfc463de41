/*
 * Test account repository whose members report success every time. Authenticate returns user id 1,
 * no email counts as registered, and every registration and update returns true.
 */
using System.Data.Entity.Validation;
using System.Web;
using Task1API.Models.DataModels.Interfaces;
using Task1API.Models.ModelClasses;

namespace Task1API.Models.DataModels.TestRepositories
{
    public class AccountRepositoryTrueTest : IAccountRepository
    {
        public int Authenticate(string email, string password)
        {
            return 1;
        }

        public bool isEmailAlreadyRegistered(string email)
        {
            return false;
        }

        public bool registerAccount(UserModel user)
        {
            return true;
        }

        public bool updateAccount(UserModel user)
        {
            return true;
        }

        public bool updatePassword(int id, string password)
        {
            return true;
        }
    }
}
