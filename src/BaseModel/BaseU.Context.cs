/*
 * Entity Framework context that opens the database named by the "BaseU" connection string and
 * exposes one DbSet for each table.
 */
namespace Sessioa.BaseModel
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    public partial class BaseU : DbContext
    {
        /// <summary>
        /// The "name=" form makes EF read the connection string with that name from the application
        /// config, and it fails if that entry is missing.
        /// </summary>
        public BaseU()
            : base("name=BaseU")
        {
        }
    
        /// <summary>
        /// EF calls this only when it builds the model from code, so throwing here means the
        /// connection string itself must supply the mapped model.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<Manufacturer> Manufacturer { get; set; }
        public virtual DbSet<Order> Order { get; set; }
        public virtual DbSet<OrderProduct> OrderProduct { get; set; }
        public virtual DbSet<PointsOfIssue> PointsOfIssue { get; set; }
        public virtual DbSet<Product> Product { get; set; }
        public virtual DbSet<ProductCategory> ProductCategory { get; set; }
        public virtual DbSet<Provider> Provider { get; set; }
        public virtual DbSet<Role> Role { get; set; }
        public virtual DbSet<StatusOrder> StatusOrder { get; set; }
        public virtual DbSet<User> User { get; set; }
    }
}
