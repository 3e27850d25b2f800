/*
 * Holds one parsed name/value entry: its value, whether it was quoted, the entry's length and the
 * value's offset within it.
 */
using Devart.Common;

namespace Devart.Common
{
  internal class NameValuePair
  {
    private string name;
    private string val;
    private bool valQuoted;
    private int length;
    private int valueOffset;

    public NameValuePair(string name, string val, int length, int valueOffset, bool valueQuoted)
    {
      this.name = name;
      this.val = val;
      this.valQuoted = valueQuoted;
      this.length = length;
      // An offset of 0 means the value starts one character after the name, so the name "Port"
      // gives offset 5.
      if (valueOffset == 0)
        this.valueOffset = name.Length + 1;
      else
        this.valueOffset = valueOffset;
    }

    public NameValuePair(NameValuePair from)
    {
      name = from.name;
      val = from.val;
      length = from.length;
      valueOffset = from.valueOffset;
      valQuoted = from.valQuoted;
    }

    public string Name { get { return name; } }
    public string Value { get { return val; } set { val = value; } }
    public bool ValueQuoted { get { return valQuoted; } set { valQuoted = value; } }
    public int Length { get { return length; } set { length = value; } }
    public int ValueOffset { get { return valueOffset; } }
    /// <summary>
    /// Length covers the offset, the value and one more character: length 10 with offset 5 gives
    /// ValueLength 4, and setting 4 restores length 10.
    /// </summary>
    public int ValueLength { get { return length - valueOffset - 1; } set { length = value + valueOffset + 1; } }
  }
}
