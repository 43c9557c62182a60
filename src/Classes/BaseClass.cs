/*
 * Holds the shared database context that pages query and save through.
 */
using Sessioa.BaseModel;

namespace Sessioa.Classes
{
    class BaseClass
    {
        public static BaseU C_Base;
    }
}
