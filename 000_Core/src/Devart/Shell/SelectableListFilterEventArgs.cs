using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace Devart.Shell
{
  /// <summary>
  /// Asks the handlers whether a component is listed in the property browser's object list
  /// (Display) and with which type name (TypeName).
  /// </summary>
  public class SelectableListFilterEventArgs : EventArgs
  {
    public SelectableListFilterEventArgs(IDesignerHost host, IComponent component, string typeName)
    {
      Host = host;
      Component = component;
      TypeName = typeName;
      Display = true;
    }

    /// <summary>The designer host of the component, or null.</summary>
    public IDesignerHost Host { get; private set; }

    public IComponent Component { get; private set; }

    public string TypeName { get; set; }

    public bool Display { get; set; }
  }
}
