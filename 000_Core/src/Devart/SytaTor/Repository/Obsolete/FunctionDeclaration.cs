using System.Collections.Generic;
using Devart.Shell.Common;

namespace Devart.SytaTor.Repository.Obsolete
{
  /// <summary>
  /// A function of the older repository: its parameters (each a declaration with its name), whether
  /// it is called without parentheses, and whether it is complex (not offered as a plain aggregate).
  /// </summary>
  public class FunctionDeclaration : Declaration
  {
    public FunctionDeclaration(string name, string fullName, BitSet type, IList<Declaration> parameters, bool noArguments, bool complex)
      : base(name, fullName, type)
    {
      Parameters = parameters;
      NoArguments = noArguments;
      Complex = complex;
    }

    public IList<Declaration> Parameters { get; private set; }

    public bool NoArguments { get; private set; }

    public bool Complex { get; private set; }
  }
}
