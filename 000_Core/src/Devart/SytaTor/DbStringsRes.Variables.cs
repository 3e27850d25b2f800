// The status view's marks of a variable's value (actual, global or both; 006's MySQL status view); they answer their own keys, like the others of DbStringsRes.
namespace Devart.SytaTor
{
  public static partial class DbStringsRes
  {
    public static string VariablesActual { get { return "VariablesActual"; } }

    public static string VariablesGlobal { get { return "VariablesGlobal"; } }

    public static string VariablesActualGlobal { get { return "VariablesActualGlobal"; } }
  }
}
