/*
 * Entity for one manufacturer row: its id, its name and its linked products, a set that starts
 * empty rather than null.
 */
namespace Sessioa.BaseModel
{
    using System.Collections.Generic;
    
    public partial class Manufacturer
    {
        public Manufacturer()
        {
            this.Product = new HashSet<Product>();
        }
    
        public int ManufacturerId { get; set; }
        public string Manufacturer1 { get; set; }
    
        public virtual ICollection<Product> Product { get; set; }
    }
}
