/*
 * Lets the active FrmBase form claim letter and digit accelerators before the bar manager's own
 * links do. The virtual key is translated to a character using the current keyboard state and the
 * calling thread's keyboard layout, so the form receives the character the user's layout produces.
 * Only when the form does not process it does the base bar manager handle the key.
 */
using System.Windows.Forms;
using Devart.Shell.Common.Utils;
using DevExpress.XtraBars;

namespace Devart.Shell.Studio.ShellImpl.UI
{
  internal class ExtendedBarManager : BarManager
  {
    public ExtendedBarManager() : base()
    {
    }

    public ExtendedBarManager(System.ComponentModel.IContainer container) : base(container)
    {
    }

    protected override bool ProcessLinkAccelerator(Keys keyData)
    {
      FrmBase frmActive = Form.ActiveForm as FrmBase;
      // Keys carries modifiers in its high bits, so any Ctrl, Alt or Shift combination exceeds
      // Keys.Z and skips this path.
      if (frmActive != null && (keyData >= Keys.D0) && (keyData <= Keys.Z))
      {
        byte[] keys = new byte[256];
        if (Devart.Common.UnsafeNativeMethods.GetKeyboardState(keys) != 0)
        {
          char[] buffer = new char[2];
          uint currentInputLocaleIdentifier = Devart.Common.UnsafeNativeMethods.GetKeyboardLayout((uint)Devart.Common.UnsafeNativeMethods.GetCurrentThreadId());
          if (Devart.Common.UnsafeNativeMethods.ToUnicodeEx((uint)keyData, 0, keys, buffer, 2, 0, currentInputLocaleIdentifier) == 1
            && frmActive.ProcessDialogChar(buffer[0]))
          {
            return true;
          }
        }
      }

      return base.ProcessLinkAccelerator(keyData);
    }
  }
}
