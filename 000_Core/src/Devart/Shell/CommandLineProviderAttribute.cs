using System;
using System.ComponentModel.Composition;

namespace Devart.Shell
{
  /// <summary>
  /// Exports a command line provider (ICommandLineProvider) to the MEF service under the name of
  /// the command line argument it carries out (Name); Feature names the product feature it
  /// belongs to, so that the MEF service lists it only where the feature is available.
  /// </summary>
  [MetadataAttribute]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public sealed class CommandLineProviderAttribute : ExportAttribute
  {
    public CommandLineProviderAttribute(string name)
      : base(typeof(ICommandLineProvider))
    {
      this.Name = name;
    }

    public string Name { get; private set; }

    public string Feature { get; set; }
  }
}
