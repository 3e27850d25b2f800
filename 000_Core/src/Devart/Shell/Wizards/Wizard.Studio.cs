using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell.Wizards
{
  /// <summary>
  /// The members that the studio's wizards (SytaTorWizard and the wizards on it) give: the window's icon, whether
  /// the wizard window is shown and runs asynchronously, a change of its page sequence, and the steps around a run.
  /// </summary>
  public abstract partial class Wizard
  {
    /// <summary>The icon of the wizard's window; none by default.</summary>
    protected virtual Icon Icon
    {
      get { return null; }
    }

    /// <summary>Whether the wizard shows its window before it runs.</summary>
    protected virtual bool NeedShowWizard
    {
      get { return true; }
    }

    /// <summary>Whether the wizard's run goes on in the background.</summary>
    protected virtual bool IsAsynchronous
    {
      get { return false; }
    }

    /// <summary>Asks the wizard to stop, its window staying open.</summary>
    public virtual void Abort()
    {
      Abort(false);
    }

    /// <summary>Lets the wizard register or drop pages when its input changes the sequence.</summary>
    protected virtual void ChangeSequenceInternal()
    {
    }

    /// <summary>Closes the wizard's window; false when the window refused to close.</summary>
    public bool Close()
    {
      if (form == null || form.IsDisposed)
        return true;
      form.Close();
      return form == null || form.IsDisposed || !form.Visible;
    }

    /// <summary>After a run, with whether it succeeded.</summary>
    protected virtual void AfterWork(bool success)
    {
    }
  }
}
