/*
 * Pickup point row that orders join to through PointID.
 */
namespace Sessioa.BaseModel
{
    public partial class PointsOfIssue
    {
        public int PointID { get; set; }
        public string PointName { get; set; }
    }
}
