using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A large object (BLOB, CLOB, NCLOB or BFILE) read from an object's attribute (written from its
  /// callers, the object image serializer): the session's locator and the attribute's type. Before it is
  /// written into an image (a), it is checked to belong to the connection the image is for.
  /// </summary>
  internal class OracleLobValue
  {
    private OracleConnection connection;
    private readonly byte[] data;
    private readonly int offset;
    private readonly ConvertedValue locator;
    private readonly OracleDbType lobType;

    public OracleLobValue(OracleConnection connection, byte[] data, int offset, ConvertedValue locator, OracleDbType lobType)
    {
      this.connection = connection;
      this.data = data;
      this.offset = offset;
      this.locator = locator;
      this.lobType = lobType;
    }

    public OracleDbType LobType
    {
      get { return lobType; }
    }

    public OracleConnection Connection
    {
      get { return connection; }
    }

    /// <summary>The value is made ready for the connection's image: its locator must be of that connection's session.</summary>
    internal void a(OracleConnection target)
    {
      if (locator == null || target == null || locator.GetSession() != target.GetSession())
        throw new InvalidOperationException("The LOB value does not belong to the connection.");
      connection = target;
    }

    /// <summary>The locator that the image holds.</summary>
    internal ConvertedValue u()
    {
      return locator;
    }
  }
}
