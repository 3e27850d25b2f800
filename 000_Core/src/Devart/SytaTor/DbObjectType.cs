using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell.Common;

namespace Devart.SytaTor
{
  /// <summary>
  /// The kinds of objects of the object model, as a mask: one bit a kind, combined with '|'; Contains
  /// tells whether two masks share a kind.
  /// </summary>
  public sealed class DbObjectType : BitSet
  {
    private static readonly List<string> names = new List<string>();

    /// <summary>No kind: the empty mask, so that (a &amp; b) != Unknown tells that two masks share a kind.</summary>
    public static readonly DbObjectType Unknown = new DbObjectType(new ulong[0]);
    public static readonly DbObjectType Server = Define("Server");
    public static readonly DbObjectType Database = Define("Database");
    public static readonly DbObjectType Schema = Define("Schema");
    public static readonly DbObjectType Table = Define("Table");
    public static readonly DbObjectType View = Define("View");
    public static readonly DbObjectType Column = Define("Column");
    public static readonly DbObjectType Parameter = Define("Parameter");
    public static readonly DbObjectType Index = Define("Index");
    public static readonly DbObjectType Statistic = Define("Statistic");
    public static readonly DbObjectType Trigger = Define("Trigger");
    public static readonly DbObjectType ForeignKey = Define("ForeignKey");
    public static readonly DbObjectType UniqueKey = Define("UniqueKey");
    public static readonly DbObjectType DefaultConstraint = Define("DefaultConstraint");
    public static readonly DbObjectType Default = Define("Default");
    public static readonly DbObjectType Rule = Define("Rule");
    public static readonly DbObjectType TableValuedFunction = Define("TableValuedFunction");
    public static readonly DbObjectType FileGroup = Define("FileGroup");
    public static readonly DbObjectType DatabaseFile = Define("DatabaseFile");
    public static readonly DbObjectType User = Define("User");
    public static readonly DbObjectType DatabaseRole = Define("DatabaseRole");
    public static readonly DbObjectType Permission = Define("Permission");
    public static readonly DbObjectType ExtendedProperty = Define("ExtendedProperty");
    public static readonly DbObjectType EventNotification = Define("EventNotification");
    public static readonly DbObjectType SecurityPolicy = Define("SecurityPolicy");
    public static readonly DbObjectType Variable = Define("Variable");
    public static readonly DbObjectType DataType = Define("DataType");
    public static readonly DbObjectType Procedure = Define("Procedure");
    public static readonly DbObjectType Function = Define("Function");
    public static readonly DbObjectType Aggregate = Define("Aggregate");
    public static readonly DbObjectType CheckConstraint = Define("CheckConstraint");
    public static readonly DbObjectType Synonym = Define("Synonym");
    public static readonly DbObjectType ApplicationRole = Define("ApplicationRole");
    public static readonly DbObjectType Assembly = Define("Assembly");
    public static readonly DbObjectType AsymmetricKey = Define("AsymmetricKey");
    public static readonly DbObjectType AvailabilityGroup = Define("AvailabilityGroup");
    public static readonly DbObjectType BrokerPriority = Define("BrokerPriority");
    public static readonly DbObjectType Certificate = Define("Certificate");
    public static readonly DbObjectType Contract = Define("Contract");
    public static readonly DbObjectType Credential = Define("Credential");
    public static readonly DbObjectType CryptographicProvider = Define("CryptographicProvider");
    public static readonly DbObjectType Endpoint = Define("Endpoint");
    public static readonly DbObjectType FulltextCatalog = Define("FulltextCatalog");
    public static readonly DbObjectType FulltextStoplist = Define("FulltextStoplist");
    public static readonly DbObjectType Login = Define("Login");
    public static readonly DbObjectType MessageType = Define("MessageType");
    public static readonly DbObjectType PartitionFunction = Define("PartitionFunction");
    public static readonly DbObjectType PartitionScheme = Define("PartitionScheme");
    public static readonly DbObjectType Queue = Define("Queue");
    public static readonly DbObjectType RemoteServiceBinding = Define("RemoteServiceBinding");
    public static readonly DbObjectType Route = Define("Route");
    public static readonly DbObjectType SearchPropertyList = Define("SearchPropertyList");
    public static readonly DbObjectType Sequence = Define("Sequence");
    public static readonly DbObjectType ServerRole = Define("ServerRole");
    public static readonly DbObjectType Service = Define("Service");
    public static readonly DbObjectType Signature = Define("Signature");
    public static readonly DbObjectType SymmetricKey = Define("SymmetricKey");
    public static readonly DbObjectType UserDataType = Define("UserDataType");
    public static readonly DbObjectType UserTableType = Define("UserTableType");
    public static readonly DbObjectType XmlSchemaCollection = Define("XmlSchemaCollection");
    public static readonly DbObjectType Session = Define("Session");
    public static readonly DbObjectType ColumnEncryptionKey = Define("ColumnEncryptionKey");

    /// <summary>Every kind defined so far (the source control's repository takes a schema's members as All less a few kinds).</summary>
    public static DbObjectType All
    {
      get
      {
        ulong[] words = new ulong[(names.Count + 63) / 64];
        for (int bit = 0; bit < names.Count; bit++)
          words[bit / 64] |= 1UL << (bit % 64);
        return new DbObjectType(words);
      }
    }

    // The completion engine's kinds that its SQL Server types tree names (DeclarationType takes the same bits by name).
    public static readonly DbObjectType Alias = Define("Alias");
    public static readonly DbObjectType BuiltInFunction = Define("BuiltInFunction");
    public static readonly DbObjectType BuiltInProcedure = Define("BuiltInProcedure");
    public static readonly DbObjectType BuiltInTableFunction = Define("BuiltInTableFunction");
    public static readonly DbObjectType ChangeSourceFunction = Define("ChangeSourceFunction");
    public static readonly DbObjectType ClrDataType = Define("ClrDataType");
    public static readonly DbObjectType Collation = Define("Collation");
    public static readonly DbObjectType ColumnAlias = Define("ColumnAlias");
    public static readonly DbObjectType ColumnKeyword = Define("ColumnKeyword");
    public static readonly DbObjectType ColumnMasterKey = Define("ColumnMasterKey");
    public static readonly DbObjectType ColumnPrefix = Define("ColumnPrefix");
    public static readonly DbObjectType CteTable = Define("CteTable");
    public static readonly DbObjectType Cursor = Define("Cursor");
    public static readonly DbObjectType CursorParameter = Define("CursorParameter");
    public static readonly DbObjectType CursorVariable = Define("CursorVariable");
    public static readonly DbObjectType DmlAlias = Define("DmlAlias");
    public static readonly DbObjectType Label = Define("Label");
    public static readonly DbObjectType Language = Define("Language");
    public static readonly DbObjectType LinkedServer = Define("LinkedServer");
    public static readonly DbObjectType MappedStoredRoutine = Define("MappedStoredRoutine");
    public static readonly DbObjectType MappedTableValuedFunction = Define("MappedTableValuedFunction");
    public static readonly DbObjectType Sql92DataType = Define("Sql92DataType");
    public static readonly DbObjectType SqlServerOleDbProvider = Define("SqlServerOleDbProvider");
    public static readonly DbObjectType SystemDataType = Define("SystemDataType");
    public static readonly DbObjectType SystemSuperType = Define("SystemSuperType");
    public static readonly DbObjectType SystemVariable = Define("SystemVariable");
    public static readonly DbObjectType Transaction = Define("Transaction");
    public static readonly DbObjectType UnnamedQuery = Define("UnnamedQuery");

    public static readonly DbObjectType Routine = Procedure | Function | Aggregate | TableValuedFunction;
    public static readonly DbObjectType UserDataTypes = UserDataType | UserTableType;
    public static readonly DbObjectType AllDataTypes = DataType | UserDataTypes;
    public static readonly DbObjectType DatabasePrincipals = User | DatabaseRole | ApplicationRole;
    public static readonly DbObjectType ServerPrincipals = Login | ServerRole;
    public static readonly DbObjectType ServerLevelObjects = Database | ServerPrincipals | Endpoint | Credential | CryptographicProvider | AvailabilityGroup;
    public static readonly DbObjectType DatabaseLevelObjects = Schema | DatabasePrincipals | Assembly | Certificate | AsymmetricKey | SymmetricKey | FulltextCatalog | FulltextStoplist | SearchPropertyList | PartitionFunction | PartitionScheme | MessageType | Contract | Service | Route | RemoteServiceBinding | BrokerPriority;

    /// <summary>The kinds a FROM entry may name.</summary>
    public static readonly DbObjectType TableSource = Table | View | TableValuedFunction | Function | Synonym;

    /// <summary>The kinds that stand directly in a database (their names are qualified by it).</summary>
    public static readonly DbObjectType SchemaLevelObjects = Table | View | Procedure | Function | Aggregate | TableValuedFunction | Synonym | Default | Rule | DataType;

    /// <summary>The kinds of members a table source holds (a table type under a table-valued parameter).</summary>
    public static readonly DbObjectType TableSourceMembers = Column | Index | UniqueKey | DefaultConstraint;

    private DbObjectType(int bit) : base(bit) { }

    private DbObjectType(ulong[] words) : base(words) { }

    public static DbObjectType Define(string name)
    {
      names.Add(name);
      return new DbObjectType(names.Count - 1);
    }

    /// <summary>The kind of that name (an object's ObjectType), or Unknown.</summary>
    public static DbObjectType FromString(string name)
    {
      int bit = names.FindIndex(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
      return bit < 0 ? Unknown : new DbObjectType(bit);
    }

    public static DbObjectType operator |(DbObjectType a, DbObjectType b)
    {
      return new DbObjectType(Or(a, b));
    }

    public static DbObjectType operator &(DbObjectType a, DbObjectType b)
    {
      return FromBits((BitSet)a & b);
    }

    public static DbObjectType operator ^(DbObjectType a, DbObjectType b)
    {
      return FromBits((BitSet)a ^ b);
    }

    public static DbObjectType operator ~(DbObjectType a)
    {
      return FromBits(~(BitSet)a);
    }

    /// <summary>The kinds of a mask made by BitSet's own operators.</summary>
    internal static DbObjectType FromBits(BitSet set)
    {
      int[] bits = set.Bits.ToArray();
      ulong[] words = new ulong[bits.Length == 0 ? 0 : bits.Max() / 64 + 1];
      foreach (int bit in bits)
        words[bit / 64] |= 1UL << (bit % 64);
      return new DbObjectType(words);
    }

    public static bool operator ==(DbObjectType a, DbObjectType b)
    {
      return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
    }

    public static bool operator !=(DbObjectType a, DbObjectType b)
    {
      return !(a == b);
    }

    public override bool Equals(object obj) { return base.Equals(obj); }

    public override int GetHashCode() { return base.GetHashCode(); }

    /// <summary>
    /// The names of the kinds in the mask, joined by ", "; readable puts a space between the words of
    /// each name.
    /// </summary>
    public static string ToString(DbObjectType type, bool readable)
    {
      if (ReferenceEquals(type, null))
        return string.Empty;
      return string.Join(", ", type.Bits.Select(bit => readable
        ? string.Concat(names[bit].Select((c, i) => i > 0 && char.IsUpper(c) ? " " + c : c.ToString()))
        : names[bit]));
    }

    public override string ToString()
    {
      return ToString(this, false);
    }
  }
}
