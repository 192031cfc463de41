/*
 * Declares account operations on UserModel: authentication by email and password with an int
 * result, an email-registered check, registration, and account and password updates, each of which
 * reports a bool.
 */
using Task1API.Models.ModelClasses;

namespace Task1API.Models.DataModels.Interfaces
{
    public interface IAccountRepository
    {
        int Authenticate(string email, string password);
        bool isEmailAlreadyRegistered(string email);
        bool registerAccount(UserModel user);
        bool updateAccount(UserModel user);
        bool updatePassword(int id, string password);
    }
}
