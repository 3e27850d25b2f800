/*
 * Adds table-level settings to EntityDefinition: schema name, alias, a primary-table flag, query
 * text and a compiled flag. Each is changed through its own Set method, not a property setter. A
 * new instance starts as both primary and compiled. Fields are created as
 * BigcommerceRequestOptions through the CreateField override, and GetColumn returns AddField's
 * result cast to that type.
 */
using System;
using System.Data;

namespace Devart.Data.Bigcommerce
{
  internal sealed class BigcommerceTable : EntityDefinition
  {
    private string _schemaName;
    private string _aliasName;
    private bool _isPrimaryTable;
    private string _queryText;
    private bool _isCompiled;

    internal BigcommerceTable(SchemaObjectCache cache)
      : base(cache)
    {
      SetPrimaryTable(true);
      SetCompiled(true);
    }

    internal string SchemaName
    {
      get { return _schemaName; }
    }

    internal void SetSchemaName(string value)
    {
      _schemaName = value;
    }

    internal bool HasSchemaName
    {
      get { return !String.IsNullOrEmpty(SchemaName); }
    }

    internal string AliasName
    {
      get { return _aliasName; }
    }

    internal void SetAliasName(string value)
    {
      _aliasName = value;
    }

    internal bool HasAliasName
    {
      get { return !String.IsNullOrEmpty(AliasName); }
    }

    internal bool IsPrimaryTable
    {
      get { return _isPrimaryTable; }
    }

    internal void SetPrimaryTable(bool value)
    {
      _isPrimaryTable = value;
    }

    /// <summary>
    /// True only when an Id field exists and its DbType is String. CustomerGroupInsertCommand's
    /// executor uses this to read the new key as a string instead of an int.
    /// </summary>
    internal bool HasStringId
    {
      get
      {
        if (HasTable("Id"))
          return GetTable("Id").DbType == DbType.String;
        return false;
      }
    }

    public string QueryText
    {
      get { return _queryText; }
    }

    public void SetQueryText(string value)
    {
      _queryText = value;
    }

    public bool IsCompiled
    {
      get { return _isCompiled; }
    }

    public void SetCompiled(bool value)
    {
      _isCompiled = value;
    }

    internal BigcommerceRequestOptions GetColumn(string name)
    {
      return (BigcommerceRequestOptions)AddField(name);
    }

    protected override ColumnDefinition CreateField()
    {
      return new BigcommerceRequestOptions();
    }
  }
}
