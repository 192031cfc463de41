/*
 * Declares per-id delete and lookup of UserModel records, plus save and update, which report a
 * bool.
 */
using Task1API.Models.ModelClasses;

namespace Task1API.Models.DataModels.Interfaces
{
    public interface IUserRepository
    {
        bool deleteUser(int id);
        UserModel getUser(int id);
        bool saveUser(UserModel u);
        bool updateUser(UserModel u);
    }
}
