/*
 * Performs user CRUD against its own Task1DatabaseEntities context. Reads project each User into a
 * new UserModel with Id, names, Email and Password. saveUser copies a UserModel into a new User
 * entity. Other writes load the entity, change it and save. Most failures are caught and turned
 * into false, null or -1, so callers never see the exception itself. getFirst is the only member
 * that lets an empty table throw.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using Task1API.Models.DataContexts;
using Task1API.Models.DataModels.Interfaces;
using Task1API.Models.ModelClasses;

namespace Task1API.Models.DataModels.Implementations
{
    public class UserRepositoryEF : IUserRepository
    {
        /// <summary>
        /// Created per repository instance and kept for its lifetime, so entities stay tracked
        /// across calls on the same instance.
        /// </summary>
        Task1DatabaseEntities context;

        public UserRepositoryEF()
        {
            context = new Task1DatabaseEntities();
        }

        public bool deleteUser(int id)
        {
            try
            {
                // An unknown id gives FirstOrDefault null. Remove(null) then throws, and the
                // method reports false.
                context.Users.Remove(
                        context.Users.
                                FirstOrDefault(user => user.Id == id)
                    );
                context.SaveChanges();
                return true;
            }
            catch {
                return false;
            }
            
        }

        public string getAllUsersAsString()
        {
            return JsonConvert.SerializeObject(getAllUsersAsIEnumerable(), Formatting.Indented);
        }

        public IEnumerable<UserModel> getAllUsersAsIEnumerable()
        {
            // ToList runs the query before returning, so the result no longer depends on the
            // context. Registration_Date is not projected and keeps its default.
            return
                    (from user in context.Users
                     select new UserModel
                     {
                         Id = user.Id,
                         First_Name = user.First_Name,
                         Last_Name = user.Last_Name,
                         Email = user.Email,
                         Password = user.Password
                     }).ToList()
                    ;
        }

        public UserModel getUser(int id)
        {
            try
            {
                // The projection and the Where are translated into one query. If no user has the
                // id, First throws and null is returned.
                return
                        (
                            from user in context.Users
                            select new UserModel
                            {
                                Id = user.Id,
                                First_Name = user.First_Name,
                                Last_Name = user.Last_Name,
                                Email = user.Email,
                                Password = user.Password
                            }
                        ).Where(user => user.Id == id)
                         .First();
            }
            catch
            {
                return null;
            }
        }

        public string getUserAsString(int id)
        {
            UserModel u = getUser(id);
            if (u == null)
                return null;
            return u.ToString();
        }

        public int getUserIdHavingEmail(string email)
        {
            try
            {
                // With no match, FirstOrDefault is null and reading Id throws, which yields -1.
                return
                        (
                            from user in context.Users
                            where user.Email == email
                            select user
                        ).FirstOrDefault()
                        .Id;
            }
            catch
            {
                return -1;
            }
        }

        public bool saveUser(UserModel u)
        {
            try
            {
                // The registration date is stamped on the caller's object, as today's date with no
                // time part, before it is copied into the entity.
                u.Registration_Date = DateTime.Today;
                User user = new User();
                user.copyFrom(u);
                context.Users.Add(user);
                context.SaveChanges();
                return true;
                
            }
            catch
            {
                return false;
            }
        }

        public bool setPasswordForUserWithId(int id, string password)
        {
            try
            {
                (from user in context.Users
                 where user.Id == id
                 select user).First().Password = password;
                context.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool updateUser(UserModel u)
        {
            try
            {
                // If no user has u.Id, First throws and false is returned.
                User user = (
                                from User in context.Users
                                where User.Id == u.Id
                                select User
                            )
                            .First();
                // All four fields are overwritten with the values in u, including null or empty
                // ones.
                user.First_Name = u.First_Name;
                user.Last_Name = u.Last_Name;
                user.Email = u.Email;
                user.Password = u.Password;
                context.SaveChanges();
                return true;
            } catch
            {
                return false;
            }
        }

        /// <summary>
        /// for test purposes only
        /// </summary>
        public UserModel getFirst()
        {
            // No catch here. An empty user table makes First throw InvalidOperationException to
            // the caller.
            return (from user in context.Users
                    select new UserModel
                    {
                        Id = user.Id,
                        First_Name = user.First_Name,
                        Last_Name = user.Last_Name,
                        Email = user.Email,
                        Password = user.Password
                    }
                    ).First();
        }
    }
}
