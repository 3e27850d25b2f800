using System;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// A popup form that takes no focus (the completion's windows), shown or hidden, with the
  /// accessible object that stands for it (022's window accessibility objects publish it).
  /// Built with 022 only.
  /// </summary>
  public class NonAccessibleFormVisibilityChangedEventArgs : EventArgs
  {
    public NonAccessibleFormVisibilityChangedEventArgs(Form form, AccessibleObject accessibleObject)
    {
      Form = form;
      AccessibleObject = accessibleObject;
    }

    public Form Form { get; }

    public AccessibleObject AccessibleObject { get; }
  }
}
