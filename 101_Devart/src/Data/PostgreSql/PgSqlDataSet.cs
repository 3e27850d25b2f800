/*
 * Defines a PostgreSQL-typed data set and the designer toolbox entry that creates it. The data set
 * builds PgSqlDataTable instances through its table factory and keeps its connection in the base
 * class. SetConnection stores that connection and TypedConnection reads it back as a
 * PgSqlConnection. The toolbox item binds designers to this data set type, supplies provider,
 * product and registry strings to its base class, and creates new instances when asked.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Drawing;
using Devart.Common;

namespace Devart.Data.PostgreSql
{
  [DesignerSerializer("Devart.Data.PostgreSql.Design.PgSqlDataSetSerializer, Devart.Data.PostgreSql.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [Designer("Devart.Data.PostgreSql.Design.PgSqlDataSetDesigner, Devart.Data.PostgreSql.Design")]
  [ToolboxItem(typeof(PgSqlDataSetToolboxItem))]
  [DesignTimeVisible(true)]
  [ResourceKey("PgSqlDataSet_Description")]
  internal class PgSqlDataSet : NDataSet
  {
    private bool _collectionsLinked = false;
    #region Constructors

    /// <summary>
    ///   Create new instance of class PgSqlDataSet
    /// </summary>
    public PgSqlDataSet()
      : base()
    {
    }

    public PgSqlDataSet(SerializationInfo info, StreamingContext context, bool ignoreSchema)
      : base(info, context, ignoreSchema)
    {
    }
    #endregion

    /// <summary>
    /// Overrides the table factory so that tables the base set creates are PgSqlDataTable instances
    /// rather than generic tables.
    /// </summary>
    public override NDataTable CreateDataTable()
    {
      return new PgSqlDataTable();
    }

    private bool DbConnectionIsUsed()
    {
      if (!_collectionsLinked)
        return TypedConnection != null;
      return true;
    }

    public DataTableCollection GetTableCollection()
    {
      return Tables;
    }

    public DataRelationCollection GetRelationCollection()
    {
      return Relations;
    }

    public PgSqlConnection TypedConnection
    {
      // The cast throws InvalidCastException if the base holds a connection of another type;
      // SetConnection only passes PgSqlConnection values.
      get { return (PgSqlConnection)GetDbConnection(); }
    }

    public void SetConnection(PgSqlConnection connection)
    {
      base.SetDbConnection(connection);
    }
  }

  [Serializable]
  [ToolboxItemFilter("Devart.Data.PostgreSql.PgSqlDataSet", ToolboxItemFilterType.Allow)]
  [ToolboxItem(typeof(PgSqlDataSetToolboxItem))]
  internal class PgSqlDataSetToolboxItem : NDataSetToolboxItem
  {
    public PgSqlDataSetToolboxItem()
      : base(typeof(PgSqlDataSet))
    {
    }

    private PgSqlDataSetToolboxItem(SerializationInfo info, StreamingContext context)
    {
      Deserialize(info, context);
    }

    public PgSqlDataSetToolboxItem(Type type, Bitmap largeBitmap)
      : base(typeof(System.Data.DataSet))
    {
      DisplayName = "PgSqlDataSet";

      Bitmap = largeBitmap;
    }

    /// <summary>
    /// These overrides give the base toolbox item its provider-specific strings; the registry path
    /// is a relative key.
    /// </summary>
    protected override string GetProviderName()
    {
      return "PgSql";
    }

    protected override string GetProductName()
    {
      return "obleZa for PostgreSQL";
    }

    protected override string GetRegistryKey()
    {
      return "Software\\Devart\\obleZa\\PostgreSQL";
    }

    /// <summary>
    /// Factory called on the toolbox item; it returns the typed set rather than a plain DataSet.
    /// </summary>
    protected override System.Data.DataSet CreateDataSet()
    {
      return new PgSqlDataSet();
    }
  }
}
