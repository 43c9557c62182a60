using System.Windows;

namespace Sessioa
{
    public partial class App : Application
    {
    }
}
