/*
 * Tab page that hosts a single PageControl as its only child, read with HostedControl and replaced
 * with SetHostedControl.
 */
namespace TabPages
{
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using DevExpress.XtraTab;

    internal class SingleControlTabPage : XtraTabPage
    {
        // Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SingleControlTabPage()
        {
        }

        // Properties
        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public PageControl HostedControl()
        {
            if (base.Controls.Count == 0)
            {
                return null;
            }
            // The as cast returns null when the first child is not a PageControl.
            return (base.Controls[0] as PageControl);
        }

        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public void SetHostedControl(PageControl value)
        {
            // Passing the control that is already hosted does nothing. Otherwise all children are
            // cleared first, so the new control ends up at index 0.
            if (value != this.HostedControl())
            {
                base.Controls.Clear();
                base.Controls.Add(value);
            }
        }
    }
}
