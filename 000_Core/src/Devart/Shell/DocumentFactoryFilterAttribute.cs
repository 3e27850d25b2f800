using System;

namespace Devart.Shell
{
  /// <summary>
  /// A file dialog filter of a document factory. Name is the key of the filter text in the
  /// Resource class; Order places it among the other filters; Usage says which dialogs show it.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
  public sealed class DocumentFactoryFilterAttribute : Attribute
  {
    public Type Resource { get; set; }

    public string Name { get; set; }

    public int Order { get; set; }

    public FilterUsages Usage { get; set; }
  }
}
