/*
 * Holds one user's account data, with data annotations that require the names, email and password
 * and check the email's format, and Json.NET serialization for its string form.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Task1API.Models.ModelClasses
{
    public class UserModel
    {
        public int Id { get; set; }
        [Required]
        public string First_Name { get; set; }
        [Required]
        public string Last_Name { get; set; }
        [Required]
        [EmailAddress]
        public string Email { get; set; }
        [Required]
        public string Password { get; set; }
        /// <summary>
        /// No Required attribute here, so an unset date stays DateTime.MinValue.
        /// </summary>
        public DateTime Registration_Date { get; set; }

        /// <summary>
        /// reset password code, carried to changePassword only
        /// </summary>
        [NotMapped]
        public string Code { get; set; }

        /// <summary>
        /// Copies every property except Code, so the receiving object keeps its own reset code.
        /// </summary>
        public void copyFrom(UserModel user)
        {
            Id = user.Id;
            First_Name = user.First_Name;
            Last_Name = user.Last_Name;
            Email = user.Email;
            Password = user.Password;
            Registration_Date = user.Registration_Date;
        }

        /// <summary>
        /// Indented JSON of all public properties, Password and Code included.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
