/*
 * Order status row: numeric StatusId with its StatusTitle text.
 */
namespace Sessioa.BaseModel
{
    public partial class StatusOrder
    {
        public int StatusId { get; set; }
        public string StatusTitle { get; set; }
    }
}
