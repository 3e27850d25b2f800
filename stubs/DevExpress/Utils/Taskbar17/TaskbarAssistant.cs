// Stand-in for the DevExpress.Utils.Taskbar TaskbarAssistant: shows progress on the task bar button of its parent control's
// form, through the Windows shell's ITaskbarList3; where that shell is not there (not Windows), nothing is shown.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DevExpress.Utils.Taskbar17
{
  public enum TaskbarButtonProgressMode
  {
    NoProgress = 0,
    Indeterminate = 1,
    Normal = 2,
    Error = 4,
    Paused = 8
  }

  public class TaskbarAssistant : Component
  {
    private Control parentControl;
    private TaskbarButtonProgressMode progressMode;
    private int progressCurrentValue;
    private int progressMaximumValue = 100;
    private Core.ITaskbarList3 taskbar;
    private bool taskbarFailed;

    public Control ParentControl
    {
      get { return parentControl; }
      set
      {
        if (parentControl != null)
          parentControl.HandleCreated -= OnParentHandleCreated;
        parentControl = value;
        if (parentControl != null)
          parentControl.HandleCreated += OnParentHandleCreated;
        Apply();
      }
    }

    public TaskbarButtonProgressMode ProgressMode
    {
      get { return progressMode; }
      set
      {
        progressMode = value;
        Apply();
      }
    }

    public int ProgressCurrentValue
    {
      get { return progressCurrentValue; }
      set
      {
        progressCurrentValue = value;
        Apply();
      }
    }

    public int ProgressMaximumValue
    {
      get { return progressMaximumValue; }
      set
      {
        progressMaximumValue = value;
        Apply();
      }
    }

    private void OnParentHandleCreated(object sender, EventArgs e)
    {
      Apply();
    }

    private void Apply()
    {
      Form form = parentControl == null ? null : parentControl.FindForm();
      if (form == null || !form.IsHandleCreated || taskbarFailed)
        return;
      try
      {
        if (taskbar == null)
        {
          taskbar = (Core.ITaskbarList3)new Core.TaskbarList();
          taskbar.HrInit();
        }
        taskbar.SetProgressState(form.Handle, (int)progressMode);
        if (progressMode == TaskbarButtonProgressMode.Normal || progressMode == TaskbarButtonProgressMode.Error || progressMode == TaskbarButtonProgressMode.Paused)
          taskbar.SetProgressValue(form.Handle, (ulong)Math.Max(0, progressCurrentValue), (ulong)Math.Max(1, progressMaximumValue));
      }
      catch (Exception e) when (e is COMException || e is InvalidCastException || e is TypeLoadException || e is NotSupportedException || e is EntryPointNotFoundException)
      {
        taskbarFailed = true;
      }
    }
  }
}
