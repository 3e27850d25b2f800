using System.Windows.Forms;

namespace Devart.Shell.Wizards
{
  /// <summary>
  /// What the studio's wizards read of their own state: the window that shows them, whether the
  /// user changed their input, whether the run has begun, whether they run without a summary page.
  /// </summary>
  public abstract partial class Wizard
  {
    private bool modified;

    /// <summary>Whether the first page's Back leaves the wizard for the dialog that started it.</summary>
    protected bool allowBackOut;

    /// <summary>The window that shows the wizard (owner of its messages), or null before it is shown.</summary>
    public IWin32Window Window
    {
      get { return form; }
    }

    /// <summary>Whether the run has begun (it is running or has run).</summary>
    public bool ExecutionStarted
    {
      get { return executing || executed; }
    }

    /// <summary>Whether the wizard runs right after its last page that the user fills, with no summary page.</summary>
    public bool ImmediateExecution { get; set; }

    /// <summary>Whether the user changed the wizard's input since it was started.</summary>
    public bool Modified
    {
      get { return modified; }
    }

    /// <summary>Notes that the user changed the wizard's input.</summary>
    public void SetModified()
    {
      modified = true;
    }

    /// <summary>Lets the wizard rebuild its page sequence after its input changed, and tells the window.</summary>
    public void ChangeSequence()
    {
      ChangeSequenceInternal();
      OnSequenceChanged();
    }
  }
}
