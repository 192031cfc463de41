/*
 * Entity Framework context over the user table and its three per-user side tables. The connection
 * string is read from configuration under the name Task1DatabaseEntities. OnModelCreating makes
 * each side table's User_Id both its primary key and its required link to User. As a result a user
 * has at most one row in each side table.
 */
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

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Sharing the key with the foreign key makes the link one to zero-or-one. Adding a
            // second row for the same user fails on the key when saved.
            modelBuilder.Entity<AccountConfirmation>().HasKey(a => a.User_Id).HasRequired(a => a.User).WithOptional(u => u.AccountConfirmation);
            modelBuilder.Entity<Active_Users>().HasKey(a => a.User_Id).HasRequired(a => a.User).WithOptional(u => u.Active_Users);
            modelBuilder.Entity<ResetPassword>().HasKey(r => r.User_Id).HasRequired(r => r.User).WithOptional(u => u.ResetPassword);
        }
    
        public virtual DbSet<AccountConfirmation> AccountConfirmations { get; set; }
        public virtual DbSet<Active_Users> Active_Users { get; set; }
        public virtual DbSet<ResetPassword> ResetPasswords { get; set; }
        public virtual DbSet<User> Users { get; set; }
    }
}
