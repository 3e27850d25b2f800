namespace Devart.Data.Oracle
{
  /// <summary>
  /// The kind of temporary large object to create (written from its callers): a BLOB, a CLOB, or an
  /// NCLOB (national charset form 2). The obfuscated names a, b and c are the same three, as the
  /// locator's charset rules show; Temporary, which the XML serializer asks for, is a CLOB.
  /// </summary>
  internal enum LobCreateMode
  {
    Blob = 1,
    Clob = 2,
    NClob = 3,
    a = Blob,
    b = Clob,
    c = NClob,
    Temporary = Clob
  }
}
