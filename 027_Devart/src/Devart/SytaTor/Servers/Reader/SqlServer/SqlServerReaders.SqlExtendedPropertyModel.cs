/*
 * Base for readers of extended properties on one object type within a single schema. A subclass
 * either passes a query template with a {0} schema placeholder or overrides GetQuery. Read creates
 * the model through CreateExtendedPropertyModelInstance, then fills the parent reference through
 * the virtual overload.
 */
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using System;
using System.Data;

namespace Devart.SytaTor.Servers.Reader.SqlServer
{
  partial class SqlServerReaders
  {
    internal abstract class ExtendedPropertyModelReaderBase : ModelReaderBase
    {
      string query;
      DbObjectType type;
      string schemaName;

      /// <summary>
      /// The reader name is built from the type; for example, DbObjectType.Table gives
      /// "TableExtendedProperty".
      /// </summary>
      protected ExtendedPropertyModelReaderBase(string schemaName, DbObjectType type, string query = null)
        : base(type.ToString() + "ExtendedProperty")
      {
        this.query = query;
        this.type = type;
        this.schemaName = schemaName;
      }

      public override string GetQuery(string objectName)
      {
        // With neither a template nor an override there is no query to run, so this fails at once.
        if (query == null)
          throw new NoNullAllowedException("Either override method or initialize the 'query' field in the constructor");
        return String.Format(query, EscapeLiteral(schemaName));
      }

      public override void Read(IDataReader reader)
      {
        SqlExtendedPropertyModel model = CreateExtendedPropertyModelInstance(reader);
        Read(reader, model);
        AddModelIfSchemaNameIsNull(model, null);
      }

      /// <summary>
      /// Subclasses can override this to read more columns. The base only resolves the "parent"
      /// column to an object of the configured type.
      /// </summary>
      protected virtual void Read(IDataReader reader, SqlExtendedPropertyModel model)
      {
        model.Parent = CreateReference(reader.GetString(reader.GetOrdinal("parent")), type, null);
      }
    }
  }
}
