/*
 * Reports through a read-only flag whether visibility should be restored.
 */
using System.Windows.Forms;

namespace CommandBarInterop
{
    internal interface IVisibilityRestorable
    {
        bool RestoreVisibility
        {
            get;
        }
    }
}
