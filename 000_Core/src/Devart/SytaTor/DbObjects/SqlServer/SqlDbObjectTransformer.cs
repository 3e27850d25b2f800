using System;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using ModelType = Devart.SytaTor.DbObjectType;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>
  /// The SQL Server provider's object of a repository's model (020's source control repository turns the models read
  /// from scripts into the objects it compares): a table with its columns (type with its sizes, nullability, identity,
  /// default, or its default constraint's expression), and views, procedures, functions and triggers with the source text the script builder kept. The
  /// objects stand in the model's database and schema, with no connection. Other kinds are refused.
  /// </summary>
  public class SqlDbObjectTransformer : IDbObjectTransformer
  {
    public IDbObject ToDbObjectFromModel(IIocContainer container, IDbObjectModel model, IServerInformation serverInformation)
    {
      string database = ModelUtils.GetDatabaseName(model);
      IDbObjectReference schemaReference = model.Parent;
      while (schemaReference != null && schemaReference.Type != ModelType.Schema)
        schemaReference = schemaReference.Parent;
      string schema = schemaReference == null ? null : schemaReference.Name;
      if (model.Type == ModelType.Table)
      {
        var table = new SqlTable(container, model.Name, database, schema, null, serverInformation);
        foreach (ColumnModel column in model.Members.GetMembersOfType(ModelType.Column).OfType<ColumnModel>())
          table.Columns.Add(new SqlColumn(container, column.Name, (SqlColumnType)GetTypeString(column.DataType), null, serverInformation)
          {
            Nullable = column.Nullable,
            IsIdentity = column is SqlColumnModel && ((SqlColumnModel)column).IsIdentity,
            DefaultValue = column.DefaultValue ?? DefaultOf(column)
          });
        return table;
      }
      SqlSourceObject source;
      if (model.Type == ModelType.View)
        source = new SqlView(container, model.Name, database, schema, null, serverInformation);
      else if (model.Type == ModelType.Procedure)
        source = new SqlProcedure(container, model.Name, database, schema, null, serverInformation);
      else if (model.Type == ModelType.Function)
        source = new SqlFunction(container, model.Name, database, schema, null, serverInformation);
      else if (model.Type == ModelType.Trigger)
        source = new SqlTrigger(container, model.Name, database, schema, null, serverInformation);
      else
        throw new NotSupportedException(string.Format("A {0} model is not made into a SQL Server object.", model.Type));
      source.Text = ((DbObjectModel)model).Properties.GetProperty<string>((byte)ObjectProperty.SourceText);
      return source;
    }

    /// <summary>The expression of the column's default constraint, which the binder links to it ("DefaultObject").</summary>
    private static string DefaultOf(IDbObjectModel column)
    {
      IDbObjectReference reference = column.GetReference("DefaultObject");
      return reference != null && reference.Object is SqlDefaultModel ? ((SqlDefaultModel)reference.Object).Expression : null;
    }

    /// <summary>The type as a column's DDL writes it: its name, then its sizes in brackets ("decimal(10, 2)", -1 as "max").</summary>
    private static string GetTypeString(IDbObjectReference dataType)
    {
      var withSizes = dataType as DataTypeReference;
      if (withSizes == null || withSizes.Sizes == null || withSizes.Sizes.Count == 0)
        return dataType == null ? null : dataType.Name;
      return withSizes.Name + "(" + string.Join(", ", withSizes.Sizes.Select(size => size < 0 ? "max" : size.ToString())) + ")";
    }
  }
}
