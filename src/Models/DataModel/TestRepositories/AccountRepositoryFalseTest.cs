/*
 * Test account repository whose members report failure every time. Authenticate returns the -1
 * not-found id, isEmailAlreadyRegistered returns true, and every update or registration returns
 * false.
 */
using System.Web;
using Task1API.Models.DataModels.Interfaces;
using Task1API.Models.ModelClasses;

namespace Task1API.Models.DataModels.TestRepositories
{
    public class AccountRepositoryFalseTest : IAccountRepository
    {
        public int Authenticate(string email, string password)
        {
            return -1;
        }

        public bool isEmailAlreadyRegistered(string email)
        {
            return true;
        }

        public bool registerAccount(UserModel user)
        {
            return false;
        }

        public bool updateAccount(UserModel user)
        {
            return false;
        }

        public bool updatePassword(int id, string password)
        {
            return false;
        }
    }
}
