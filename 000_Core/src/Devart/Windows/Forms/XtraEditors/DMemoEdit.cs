using System;
using DevExpress.XtraEditors;

namespace Devart.Windows.Forms.XtraEditors
{
  /// <summary>The studio's multi-line text editor.</summary>
  public class DMemoEdit : MemoEdit
  {
  }
}
