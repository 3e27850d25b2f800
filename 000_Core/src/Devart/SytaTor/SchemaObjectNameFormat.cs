namespace Devart.SytaTor
{
  /// <summary>How SchemaObjectNameConverter.Build joins the parts of a name.</summary>
  public enum SchemaObjectNameFormat
  {
    Default,
    Full,
    FullyQualified,
    NativeLongPart,
    Normal,
    OnePartName,
    Raw,
    SchemaObject,
    SingleQuote
  }
}
