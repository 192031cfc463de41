/*
 * Implements account workflows on top of the Entity Framework context: login, confirmation codes,
 * reset codes and password changes. Creating, updating, deleting and fetching users by id are
 * delegated to a UserRepositoryEF, which owns a separate context. Failures are mostly reported
 * through sentinel values instead of exceptions: -1 for ids, null or short status strings for
 * codes, and false for flags. A pending AccountConfirmation row means the account is unconfirmed.
 * A ResetPassword row holds the one code that changePassword accepts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.Validation;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using Task1API.Models.DataContexts;
using Task1API.Models.DataModels.Interfaces;
using Task1API.Models.ModelClasses;

namespace Task1API.Models.DataModels.Implementations
{
    public class AccountRepositoryEF
    {
        /// <summary>
        /// This context tracks only what this class loads. Writes made through userRepo go through
        /// a different context instance.
        /// </summary>
        Task1DatabaseEntities context;

        IUserRepository userRepo;

        public AccountRepositoryEF()
        {
            userRepo = new UserRepositoryEF();
            context = new Task1DatabaseEntities();
        }

        /// <summary>
        /// returns id associated with given email if exist
        /// else returns -1
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        public int Authenticate(string email, string password)
        {
            int id = -1;
            try
            {
                // With no matching user, FirstOrDefault yields null and reading Id throws. The
                // catch then returns the initial -1. Email and password must both match stored
                // values exactly.
                id = (from user in context.Users
                      where user.Email == email && user.Password == password
                      select user)
                                    .FirstOrDefault()
                                        .Id;

                // A successful login discards any outstanding reset code. When there is none,
                // Remove(null) throws, but id already holds the match, so the catch still returns
                // the user's id.
                ResetPassword resetPassword = (from r in context.ResetPasswords
                                               where r.User_Id == id
                                               select r).FirstOrDefault();
                context.ResetPasswords.Remove(resetPassword);
                //persist changes
                context.SaveChanges();

                return id;
            }
            catch
            {
                return id;
            }
        }

        public bool confirmAccountWithId(int id)
        {
            try
            {
                // First throws when the user has no pending row. An account that is already
                // confirmed or unknown therefore returns false.
                context.AccountConfirmations.Remove((from a in context.AccountConfirmations
                                                     where a.User_Id == id
                                                     select a).First());
                context.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool confirmAccountWithCode(string code)
        {
            try
            {
                // The code alone identifies the row. If no row carries the code, First throws and
                // false is returned.
                context.AccountConfirmations.Remove(
                    (from a in context.AccountConfirmations
                     where a.ConfirmationCode == code
                     select a).First()
                    );
                context.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool deleteAccount(int id)
        {
            return userRepo.deleteUser(id);
        }

        public string getAccountConfirmationCodeForUserWithEmail(string email)
        {
            User user;

            if ((user = context.Users.FirstOrDefault(u => u.Email == email))
                    != null)
            {
                try
                {
                    // A user with no confirmation row has a null navigation here, so the access
                    // throws and the catch reports "alreadyConfirmed".
                    return user.AccountConfirmation.ConfirmationCode;
                }
                catch
                {
                    return "alreadyConfirmed";
                }
            }
            return "userNotFound";
        }

        /// <summary>
        /// returns confirmation code if account is not confirmed
        /// else returns null
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string getAccountConfirmationCodeForUserWithId(int id)
        {
            try
            {
                return (from a in context.AccountConfirmations
                        where a.User_Id == id
                        select a).First().ConfirmationCode;
            }
            catch
            {
                return null;
            }
        }


        public string generateAndSaveAccountConfirmationCodeForEmail(string email)
        {
            try {
                User user;
                // If the user already has a pending code, adding a second row collides on the
                // User_Id key. SaveChanges throws and null is returned.
                if ((user = context.Users.FirstOrDefault(u => u.Email == email)) != null) {
                    string confirmationCode = generateUniqueCodeForId(user.Id);
                    AccountConfirmation accountConfirmation = new AccountConfirmation
                    {
                        User_Id = user.Id,
                        ConfirmationCode = confirmationCode
                    };
                    context.AccountConfirmations.Add(accountConfirmation);
                    context.SaveChanges();
                    return confirmationCode;
                }
                return null;
            }
            catch {
                return null;
            }
        }

        public string getResetPasswordCodeForUserWithId(int id)
        {
            try
            {
                // An existing reset code is returned unchanged. Only when none is found does the
                // catch create one, and only for an id that belongs to a real user.
                return (from a in context.ResetPasswords
                        where a.User_Id == id
                        select a).First().ResetCode;
            }
            catch
            {
                if (context.Users.FirstOrDefault(u => u.Id == id) != null)
                {
                    string resetCode = generateUniqueCodeForId(id);
                    ResetPassword resetPassword = new ResetPassword
                    {
                        User_Id = id,
                        ResetCode = resetCode
                    };
                    context.ResetPasswords.Add(resetPassword);
                    context.SaveChanges();
                    return resetCode;
                }
                return "invalidId";
            }

        }

        public string getResetPasswordCodeForUserWithEmail(string email)
        {
            User user;
            if ((user = context.Users.FirstOrDefault(u => u.Email == email)) != null)
            {
                try
                {
                    // A null navigation means no outstanding code, so the catch creates, saves and
                    // returns a new one.
                    return user.ResetPassword.ResetCode;
                }
                catch
                {
                    string resetCode = generateUniqueCodeForId(user.Id);
                    ResetPassword resetPassword = new ResetPassword
                    {
                        User_Id = user.Id,
                        ResetCode = resetCode
                    };
                    context.ResetPasswords.Add(resetPassword);
                    context.SaveChanges();
                    return resetCode;
                }
            }
            return "invalidEmail";
        }

        public bool isAccountConfirmedWithId(int id)
        {
            // Confirmed means no pending confirmation row. Because absence is the only test, an id
            // with no user at all also reports true.
            try
            {
                (from a in context.AccountConfirmations
                 where a.User_Id == id
                 select a).First();
                return false;
            }
            catch
            {
                return true;
            }
        }

        public bool isEmailAlreadyRegistered(string email)
        {
            try
            {
                (from user in context.Users
                 where user.Email == email
                 select user).First();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool registerAccount(UserModel user)
        {
            return userRepo.saveUser(user);
        }

        public bool updateAccount(UserModel user)
        {
            return userRepo.updateUser(user);
        }

        public string changePassword(string resetCode, string password)
        {
            ResetPassword resetCodeObj;
            // The reset code alone selects the user. The password update and the code removal go
            // through one SaveChanges, so they persist together, and the code cannot be used
            // twice.
            if ((resetCodeObj = context.ResetPasswords.FirstOrDefault(o => o.ResetCode == resetCode)) != null)
            {
                try
                {
                    resetCodeObj.User.Password = password; //update password
                    context.ResetPasswords.Remove(resetCodeObj); //remove reset code
                    context.SaveChanges();
                    return "ok";
                }
                catch
                {
                    return "error";
                }
            }
            return "notFound";
            
        }


        public string generateUniqueCodeForId(int id)
        {
            byte[] random = new byte[8];
            using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
                generator.GetBytes(random);
            // The id is followed by the random 64-bit value padded to 20 digits; the largest ulong
            // has 20 digits. For id 42 the code is therefore "42" plus 20 digits, 22 characters in
            // all.
            return id + BitConverter.ToUInt64(random, 0).ToString("D20");
        }

        public int getUserIdWithEmail(string email)
        {
            try
            {
                // First throws when no user has the email, which the catch turns into -1.
                return (
                            from u in context.Users
                            where u.Email == email
                            select u
                        )
                        .First()
                            .Id;
            } catch
            {
                return -1;
            }
            
        }

        public bool isAccountAlreadyRegisteredWithEmail(string email)
        {
            try
            {
                (from u in context.Users
                 where u.Email == email
                 select u).First();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool isValidEmailAddress(string email)
        {
            // Checks only the format of the address. No database lookup is made.
            EmailAddressAttribute attribute = new EmailAddressAttribute();
            return attribute.IsValid(email);
        }

        public UserModel getAccountDetailsWithEmail(string email)
        {
            try
            {
                User user = (from u in context.Users
                             where u.Email == email
                             select u).First();
                // The entity is copied into a plain UserModel so that the caller does not receive
                // the tracked database entity.
                UserModel userModel = new UserModel();
                userModel.copyFrom(user);
                return userModel;
            }
            catch
            {
                return null;
            }
        }

        public UserModel getAccountDetailsWithId(int id)
        {
            return userRepo.getUser(id);
        }
    }
}
