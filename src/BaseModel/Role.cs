/*
 * Role row: numeric RoleID paired with its RoleName text.
 */
namespace Sessioa.BaseModel
{
    public partial class Role
    {
        public int RoleID { get; set; }
        public string RoleName { get; set; }
    }
}
