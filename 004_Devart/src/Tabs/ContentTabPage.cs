/*
 * Tab page whose content is one QueryBuilder kept as its first control; setting new content
 * replaces every existing control.
 */
using QueryBuilder = GQb4nyxHDpfevWPU7dN.LywKEIx3KmcUNDYNIGY;
using XtraTabPage = DevExpress.XtraTab.XtraTabPage;

namespace Tabs
{
    internal class ContentTabPage : XtraTabPage
    {

        public ContentTabPage()
        {
        }

        public QueryBuilder GetContent()
        {
            if (Controls.Count == 0)
            {
                return null;
            }

            // Also null when the first control is some other type.
            return Controls[0] as QueryBuilder;
        }

        public void SetContent(QueryBuilder e)
        {
            // If the same instance is already first, the controls are left untouched.
            if (e != GetContent())
            {
                Controls.Clear();
                Controls.Add(e);
            }
        }
    }
}
