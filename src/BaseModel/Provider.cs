/*
 * Provider row: numeric ProviderId with the text field Provider1.
 */
namespace Sessioa.BaseModel
{
    public partial class Provider
    {
        public int ProviderId { get; set; }
        public string Provider1 { get; set; }
    }
}
