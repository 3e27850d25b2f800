using System.Security.Cryptography;

namespace Devart.Data.MySql
{
  /// <exclude />
  internal class ProtocolConstants
  {
      /// <summary>
      /// New more secure passwords
      /// </summary>
      public const int ClientLongPassword = 0x1;

      /// <summary>
      /// Found instead of affected rows
      /// </summary>
      public const int ClientFoundRows = 0x2;

      /// <summary>
      /// Get all column flags
      /// </summary>
      public const int ClientLongFlag = 0x4;

      /// <summary>
      /// One can specify db on connect
      /// </summary>
      public const int ClientConnectWithDb = 0x8;

      /// <summary>
      /// Don't allow database.table.column
      /// </summary>
      public const int ClientNoSchema = 0x10;

      /// <summary>
      /// Can use compression protcol
      /// </summary>
      public const int ClientCompress = 0x20;

      /// <summary>
      /// Odbc client
      /// </summary>
      public const int ClientOdbc = 0x40;

      /// <summary>
      /// Can use LOAD DATA LOCAL
      /// </summary>
      public const int ClientLocalFiles = 0x80;

      /// <summary>
      /// Ignore spaces before '('
      /// </summary>
      public const int ClientIgnoreSpace = 0x100;	

      /// <summary>
      /// New 4.1 protocol
      /// </summary>
      public const int ClientProtocol41 = 0x200;	

      /// <summary>
      /// This is an interactive client
      /// </summary>
      public const int ClientInteractive = 0x400;

      /// <summary>
      /// Switch to SSL after handshake
      /// </summary>
      public const int ClientSsl = 0x800;

      /// <summary>
      /// This uses the value 0x8000, which is distinct from ClientPluginAuth.
      /// </summary>
      public const int ClientSecureConnection = 0x8000;	/* New 4.1 authentication */
      public const int ClientReserved14 = 0x4000;	/* Old flag for 4.1 protocol  */
      public const int ClientPluginAuth = 0x80000;
      public const int ClientMultiResults = 0x20000;

      /// <summary>
      /// Server status flags are bits in the status word of server replies, separate from the
      /// client capability bits above.
      /// </summary>
      public const int ServerInTransaction = 0x1;
      public const int ServerAutoCommit = 0x2;
      public const int ServerMoreResults = 0x8;
      public const int ServerNoGoodIndexUsed = 0x8;
      public const int ServerNoIndexUsed = 0x10;
      public const int ServerCursorExists = 0x20;
      public const int ServerLastRowSent = 0x40;
      public const int ServerDbDropped = 0x80;
      public const int ServerNoBackslashEscapes = 0x4000;
      public const int ServerMetadataChanged = 0x8000;

      /// <summary>
      /// Column definition flag bits; FieldAutoIncrement is the bit behind the auto-increment
      /// detection used when filling.
      /// </summary>
      public const int FieldNotNull = 0x1;
      public const int FieldPrimaryKey = 0x2;
      public const int FieldUniqueKey = 0x4;
      public const int FieldMultipleKey = 0x8;
      public const int FieldBlob = 0x10;
      public const int FieldUnsigned = 0x20;
      public const int FieldZeroFill = 0x40;
      public const int FieldBinary = 0x80;
      public const int FieldEnum = 0x100;
      public const int FieldAutoIncrement = 0x200;
      public const int FieldTimestamp = 0x400;
      public const int FieldSet = 0x800;
      public const int FieldNoDefaultValue = 0x1000;
      public const int FieldOnUpdateNow = 0x2000;
      public const int FieldPartKey = 0x4000;
      public const int FieldGroup = 0x8000;
      public const int FieldUniqueFlag = 0x10000;
      public const int FieldBinaryCollation = 0x20000;
      /// <summary>
      /// Bit 0x40000 has no constant in this list.
      /// </summary>
      public const int FieldNumeric = 0x80000;

      /// <summary>
      /// Maximal packets size
      /// </summary>
      public const int ProtocolMaxPacket = 107141;

      public const int MaxRetryCount = 200;

      /// <summary>
      /// Connection timeout 30s
      /// </summary>
      public const int DefaultConnectTimeout = 30;

      public const int DefaultLockWaitSeconds = 60;

      /// <summary>
      /// The value 28800 seconds equals 8 hours.
      /// </summary>
      public const int SessionWaitTimeout = 28800;
      public const int MaxPoolSize = 100;
  }
}
