/*
 * Holds the shared WPF frame that pages use to navigate to each other.
 */
using System.Windows.Controls;

namespace Sessioa.Classes
{
    class FrameClass
    {
        public static Frame C_Frame;
    }
}
