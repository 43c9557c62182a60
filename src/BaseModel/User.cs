/*
 * User row that sign-in finds by UserLogin, with UserPassword selected alongside it; UserRole is
 * held as a plain integer.
 */
namespace Sessioa.BaseModel
{
    public partial class User
    {
        public int UserID { get; set; }
        public string UserSurname { get; set; }
        public string UserName { get; set; }
        public string UserPatronymic { get; set; }
        public string UserLogin { get; set; }
        public string UserPassword { get; set; }
        public int UserRole { get; set; }
    }
}
