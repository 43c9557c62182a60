namespace Sessioa.BaseModel
{
    public partial class OrderProduct
    {
        public int OrderID { get; set; }
        public string ProductArticleNumber { get; set; }
        public int ProductCount { get; set; }
    
        public virtual Product Product { get; set; }

        /// <summary>
        /// One line of the receipt: the product's name, article number and count.
        /// </summary>
        public override string ToString()
        {
            return $"{Product.ProductName} ({ProductArticleNumber}), {ProductCount} шт.";
        }
    }
}
