namespace Task1API.Models.DataContexts
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public class Task1DatabaseEntities : DbContext
    {
        public Task1DatabaseEntities()
            : base("name=Task1DatabaseEntities")
        {
        }

        public static Task1DatabaseEntities Create()
        {
            return new Task1DatabaseEntities();
        }
    
        public virtual DbSet<AccountConfirmation> AccountConfirmations { get; set; }
        public virtual DbSet<Active_Users> Active_Users { get; set; }
        public virtual DbSet<ResetPassword> ResetPasswords { get; set; }
        public virtual DbSet<User> Users { get; set; }
    }
}
