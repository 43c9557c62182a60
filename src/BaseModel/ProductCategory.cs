/*
 * Category row: numeric CategoryId paired with its CategoryTitle text.
 */
namespace Sessioa.BaseModel
{
    public partial class ProductCategory
    {
        public int CategoryId { get; set; }
        public string CategoryTitle { get; set; }
    }
}
