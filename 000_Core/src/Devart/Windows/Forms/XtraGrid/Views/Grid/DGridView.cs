using System;
using DevExpress.XtraGrid.Views.Grid;

namespace Devart.Windows.Forms.XtraGrid.Views.Grid
{
  /// <summary>The studio's grid view.</summary>
  public class DGridView : GridView
  {
  }
}
