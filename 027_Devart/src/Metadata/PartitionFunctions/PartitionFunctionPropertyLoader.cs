/*
 * Loads the extended properties attached to one partition function, named when the loader is
 * built, and adds each one as a property model whose parent is that function.
 */
namespace Metadata.PartitionFunctions
{
    using System.Data;
    using System.Runtime.CompilerServices;
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjectModels.SqlServer;
    using inrNc9y4MVf3h4Hjd8y;

    internal class PartitionFunctionPropertyLoader : ObjectLoaderBase
    {
        /// <summary>
        /// Name of the partition function whose properties are queried; it is set once in the
        /// constructor.
        /// </summary>
        string functionName;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PartitionFunctionPropertyLoader(string functionName)
            : base("PartitionFunctionExtendedProperties") { this.functionName = functionName; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string parameter)
        {
            // Rows are limited to class 21 properties joined on major_id to the named function.
            // The SQL_VARIANT_PROPERTY columns give the stored value's base type, precision,
            // scale, collation and maximum length.
            return string.Format(
                @"SELECT
  pf.name AS function_name,
  p.name,
  p.class,
  p.value as property_value,
  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,
  SQL_VARIANT_PROPERTY(p.value, 'Precision') as precision,
  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,
  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,
  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength
FROM sys.extended_properties AS p WITH(NOLOCK)
JOIN sys.partition_functions AS pf WITH(NOLOCK) ON p.major_id = pf.function_id
WHERE
  p.class = 21 AND pf.name = N{0}
ORDER BY
  pf.name,
  p.name",
                QuoteString(functionName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader reader)
        {
            SqlExtendedPropertyModel propertyModel = this.ReadExtendedProperty(reader);
            string name = reader.GetString(reader.GetOrdinal("function_name"));
            // The parent is built as a local reference from the row's function_name column, not
            // from the constructor's field.
            propertyModel.Parent = this.CreateLocalReference(name, DbObjectType.PartitionFunction, null);
            this.AddModel(propertyModel, null);
        }
    }
}
