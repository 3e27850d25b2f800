// Stand-in for DevExpress.XtraTabbedMdi's XtraMdiTabPage: the tab page of one MDI child form. The studio hosts its documents in
// a document manager, not a tabbed MDI manager; 071 DocumentHostControl and 070 CommandBarService import the namespace, which this
// class makes exist in the stub assembly.
using System.Windows.Forms;

namespace DevExpress.XtraTabbedMdi
{
  public class XtraMdiTabPage
  {
    public XtraMdiTabPage(Form mdiChild)
    {
      MdiChild = mdiChild;
    }

    public Form MdiChild { get; private set; }
  }
}
