// Stand-in for Microsoft.WindowsAPICodePack.Taskbar.TaskbarManager: the progress shown on a window's taskbar button.
// It keeps the progress per window; platforms without a taskbar button progress (anything but Windows 7 and later)
// report IsPlatformSupported false, as the callers check.
using System;
using System.Collections.Generic;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
  public enum TaskbarProgressBarState
  {
    NoProgress = 0,
    Indeterminate = 1,
    Normal = 2,
    Error = 4,
    Paused = 8
  }

  public class TaskbarManager
  {
    private static readonly TaskbarManager instance = new TaskbarManager();
    private readonly Dictionary<IntPtr, KeyValuePair<int, int>> progress = new Dictionary<IntPtr, KeyValuePair<int, int>>();
    private readonly Dictionary<IntPtr, TaskbarProgressBarState> states = new Dictionary<IntPtr, TaskbarProgressBarState>();

    private TaskbarManager()
    {
    }

    public static TaskbarManager Instance
    {
      get { return instance; }
    }

    public static bool IsPlatformSupported
    {
      get
      {
        OperatingSystem os = Environment.OSVersion;
        return os.Platform == PlatformID.Win32NT && os.Version >= new Version(6, 1);
      }
    }

    public void SetProgressValue(int currentValue, int maximumValue, IntPtr windowHandle)
    {
      if (maximumValue <= 0)
        throw new ArgumentOutOfRangeException("maximumValue");
      progress[windowHandle] = new KeyValuePair<int, int>(Math.Max(0, Math.Min(currentValue, maximumValue)), maximumValue);
      if (!states.ContainsKey(windowHandle))
        states[windowHandle] = TaskbarProgressBarState.Normal;
    }

    public void SetProgressValue(int currentValue, int maximumValue)
    {
      SetProgressValue(currentValue, maximumValue, IntPtr.Zero);
    }

    public void SetProgressState(TaskbarProgressBarState state, IntPtr windowHandle)
    {
      states[windowHandle] = state;
      if (state == TaskbarProgressBarState.NoProgress)
        progress.Remove(windowHandle);
    }
  }
}
