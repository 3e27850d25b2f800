using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// One option of a parsed command line, or one attribute of an option: a name, its value, and
  /// the attributes that followed the option on the line ("/source server:a database:b").
  /// </summary>
  public interface ICommandLineOption
  {
    string Name { get; }

    string Value { get; }

    IList<ICommandLineOption> Attributes { get; }
  }
}
