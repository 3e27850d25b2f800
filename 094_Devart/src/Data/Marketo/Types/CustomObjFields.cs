/*
 * Holds one described custom-object field; the debugger view shows its name, updateability and
 * data type.
 */
namespace Devart.Data.Marketo.Types
{
  [System.Diagnostics.DebuggerDisplay("{name} (UPD={updateable} Type={dataType})")]
  internal class CustomObjFields
  {
    public string name;
    public string displayName;
    public string description;
    public string dataType;
    public int? length;
    public bool updateable;
  }
}
