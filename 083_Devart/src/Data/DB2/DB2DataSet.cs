using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Windows.Forms;

using Devart.Common;

namespace Devart.Data.DB2
{
  /// <summary>
  /// Design-time attributes name the designer and serializer by assembly-qualified string, so those
  /// types load only when a designer asks for them.
  /// </summary>
  [Designer("Devart.Data.DB2.Design.DB2DataSetDesigner, Devart.Data.DB2.Design")]
  [ToolboxItem(typeof(Db2DataSetComponent))]
  [DesignerSerializer("Devart.Data.DB2.Design.DB2DataSetSerializer, Devart.Data.DB2.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [DesignTimeVisible(true)]
  [LoaderDescription("DbDataSet_Description")]
  internal class DB2DataSet : DbDataSetBase
  {
    /// <summary>
    /// Not assigned anywhere in this class, so HasConnection depends only on Connection.
    /// </summary>
    private bool connectionSet = false;

    public DB2DataSet()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DB2DataSet"/> class
    /// from serialized data.
    /// </summary>
    public DB2DataSet(SerializationInfo info, StreamingContext context, bool constructSchema)
      : base(info, context, constructSchema)
    {
    }

    /// <summary>
    /// Gets a new strongly typed instance of the object descended from DataTable class.
    /// </summary>
    /// <returns>Returns a new strongly typed instance of the <see cref="DB2DataTable"/> class.</returns>
    public override DbDataTableBase CreateDataTable()
    {
      // Tables created through the data set are always DB2DataTable instances.
      return new DB2DataTable();
    }

    /// <summary>
    /// Gets whether or not the Connection has been set.
    /// </summary>
    private bool HasConnection()
    {
      return connectionSet || Connection != null;
    }

    public DB2Connection Connection
    {
      get
      {
        // Throws InvalidCastException if the stored connection is not a DB2Connection.
        return (DB2Connection)(object)GetDbConnection();
      }
      set
      {
        base.SetDbConnection((DbConnection)value);
      }
    }

    /// <summary>
    /// Exposes the inherited Tables collection under another name.
    /// </summary>
    public DataTableCollection TableCollection
    {
      get
      {
        return Tables;
      }
    }

    public DataRelationCollection RelationCollection
    {
      get
      {
        return Relations;
      }
    }
  }
}
