using System;
using DevExpress.XtraGrid;

namespace Devart.Windows.Forms.XtraGrid
{
  /// <summary>The studio's grid control.</summary>
  public class DGridControl : GridControl
  {
  }
}
