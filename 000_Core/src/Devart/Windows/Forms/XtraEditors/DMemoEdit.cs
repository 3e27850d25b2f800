using System;

namespace Devart.Windows.Forms.XtraEditors
{
  public class DMemoEdit
  {
  }
}
