using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// What a wait form shows while an operation runs: caption, description (which may hold
  /// links), buttons (caption and action) and the delay before the form appears. Changes are
  /// announced through PropertyChanged, so an open form follows them; they may come from any
  /// thread.
  /// </summary>
  public class WaitFormInfo : INotifyPropertyChanged
  {
    private string caption;
    private string description;
    private IDictionary<string, Action> buttons;
    private int showDelay = 500;

    public event PropertyChangedEventHandler PropertyChanged;

    public string Caption
    {
      get { return caption; }
      set
      {
        caption = value;
        OnPropertyChanged("Caption");
      }
    }

    public string Description
    {
      get { return description; }
      set
      {
        description = value;
        OnPropertyChanged("Description");
      }
    }

    /// <summary>The form's buttons: caption to action; null or empty for none.</summary>
    public IDictionary<string, Action> Buttons
    {
      get { return buttons; }
      set
      {
        buttons = value;
        OnPropertyChanged("Buttons");
      }
    }

    /// <summary>Milliseconds to wait before the form is shown.</summary>
    public int ShowDelay
    {
      get { return showDelay; }
      set { showDelay = value; }
    }

    /// <summary>
    /// Runs the action of the button or description link of that name; other names do nothing.
    /// </summary>
    public void ItemClick(string item)
    {
      Action action;
      if (item != null && buttons != null && buttons.TryGetValue(item, out action) && action != null)
        action();
    }

    protected virtual void OnPropertyChanged(string propertyName)
    {
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
