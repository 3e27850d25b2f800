/*
 * Contract for a collection that accepts DevExpress bar items one at a time.
 */
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.Utils.Serializing;
using DevExpress.XtraBars;

namespace CommandBarInterop
{
    internal interface IBarItemCollection
    {
        void Add(BarItem item);
    }
}
