/*
 * Product row keyed by a string article number, holding cost, an optional discount, stock count
 * and photo, with its manufacturer reachable through a navigation property.
 */
namespace Sessioa.BaseModel
{
    using System;
    
    public partial class Product
    {
        public string ProductArticleNumber { get; set; }
        public string ProductName { get; set; }
        public string ProductDescription { get; set; }
        public int ProductCategory { get; set; }
        public int ProductManufacturer { get; set; }
        public int ProductProvider { get; set; }
        public decimal ProductCost { get; set; }
        /// <summary>
        /// Nullable byte, so it may be absent and otherwise holds 0 to 255.
        /// </summary>
        public Nullable<byte> ProductDiscountAmount { get; set; }
        public int ProductQuantityInStock { get; set; }
        public string ProductPhoto { get; set; }
    
        /// <summary>
        /// The catalogue query fills this by joining ProductManufacturer to ManufacturerId.
        /// </summary>
        public virtual Manufacturer Manufacturer { get; set; }
    }
}
