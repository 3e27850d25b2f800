namespace Devart.Data.Oracle
{
  /// <summary>
  /// An Oracle collection instance (varray or nested table), which no file declares. The OCI
  /// collection (ArrayCollection) implements it, and the value readers hand collection columns back
  /// as this type; nothing calls a member through it.
  /// </summary>
  internal interface NodeFlags
  {
  }
}
