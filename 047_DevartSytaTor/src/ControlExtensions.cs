/*
 * Looks up a direct child control by name and casts it to the requested control type.
 */
using System.Windows.Forms;

namespace Devart.SytaTor
{
    public static class ControlExtensions
    {
        public static T GetControl<T>(this Control control, string name) where T : Control
        {
            return (T)control.Controls[name];
        }
    }
}
