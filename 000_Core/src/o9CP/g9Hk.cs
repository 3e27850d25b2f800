using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace o9CP
{
  /// <summary>
  /// An o9CP reader of the constraints of objects of one kind: the query's defines (is_2012, is_azure, is_backup),
  /// a check constraint read from a row, and the constraint kept under the object that owns it.
  /// </summary>
  internal abstract class g9Hk : j9HL
  {
    private readonly bool isBackup;

    protected g9Hk(DbObjectType objectType, string name, string objectName, string schemaName, bool isBackup, bool withIndexes)
      : base(objectType, name, objectName, schemaName)
    {
      this.isBackup = isBackup;
    }

    protected KeyValuePair<string, object> Y95p()
    {
      return new KeyValuePair<string, object>("is_2012", IsServer2012OrLater());
    }

    protected KeyValuePair<string, object> s95b()
    {
      return new KeyValuePair<string, object>("is_azure", y9NC());
    }

    protected KeyValuePair<string, object> O95o()
    {
      return new KeyValuePair<string, object>("is_backup", isBackup);
    }

    protected SqlCheckConstraintModel X9HU(IDataReader reader)
    {
      var constraint = new SqlCheckConstraintModel(new ObjectModelName(Context.NameConverter), w9Ss());
      constraint.Name = reader.GetString(reader.GetOrdinal("name"));
      constraint.IsSystemNamed = reader.GetBoolean(reader.GetOrdinal("is_system_named"));
      constraint.IsNotForReplication = reader.GetBoolean(reader.GetOrdinal("is_not_for_replication"));
      constraint.Enabled = !reader.GetBoolean(reader.GetOrdinal("is_disabled"));
      constraint.IsNotTrusted = reader.GetBoolean(reader.GetOrdinal("is_not_trusted"));
      constraint.LogicalExpression = reader.GetString(reader.GetOrdinal("check_definition"));
      constraint.IsSystem = y9SL.j9Sj(reader, "is_system", false);
      return constraint;
    }

    /// <summary>Keeps a constraint under the object (of this reader's kind) that the reader it depends on has read.</summary>
    protected void t9Hc(IDbObjectModel constraint, string schemaName, string parentName)
    {
      IDbObjectModel parent = D95a(parentName, schemaName);
      if (parent == null)
        return;
      constraint.RootUID = parent.RootUID;
      constraint.ParentUID = parent.UID;
      constraint.Parent = new DbObjectReference(parent.Type, parent.Name, G9SX(schemaName, DbObjectType.Schema, null)) { Location = w9Ss() };
      e9SK(constraint, null);
    }
  }
}
