/*
 * Code context for SET statements: every instance passes one shared set of allowed declaration
 * kinds (aliases, columns, variables, parameters, tables, views and databases) to its base, with
 * no BitSet and TableSource last.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;


namespace Devart.SytaTor.ZalbeLia
{
  public class SetContext : CodeContext
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public
    SetContext(string name)
      : base(name, ALLOWED_DECLARATIONS, (BitSet)null, DeclarationType.TableSource)
    { }


    /// <summary>
    /// Static initializers run before any instance is built, so the base call above can use this
    /// field even though it is declared later.
    /// </summary>
    private static readonly BitSet ALLOWED_DECLARATIONS =
                      DeclarationType.Alias
                    | DeclarationType.Column
                    | DeclarationType.Variable
                    | DeclarationType.Parameter
                    | DeclarationType.Table
                    | DeclarationType.View
                    | DeclarationType.Database;
  }
}
