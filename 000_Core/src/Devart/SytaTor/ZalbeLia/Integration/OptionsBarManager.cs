using System.Windows.Forms;
using DevExpress.XtraBars;

namespace Devart.SytaTor.ZalbeLia.Integration
{
  /// <summary>The bar manager of an options page's pop-up menus; Form is the page that holds them.</summary>
  public class OptionsBarManager : BarManager
  {
    public Control Form { get; set; }
  }
}
