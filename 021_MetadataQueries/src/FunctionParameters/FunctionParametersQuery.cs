namespace FunctionParameters
{
	using Devart.SytaTor;
	using Devart.SytaTor.DbObjectModels;
	using Devart.SytaTor.DbObjectModels.SqlServer;

	internal class FunctionParametersQuery : ParameterQueryBase
	{
		public FunctionParametersQuery()
			: base("FunctionParameters", new[] { DbObjectType.Function, DbObjectType.TableValuedFunction, DbObjectType.Aggregate })
		{
		}

		public override string GetQuery(string filter)
		{
			string query = @"SELECT
  ssp.name AS schema_name,
  o.name as function_name,
  pm.name AS parameter_name,
  ISNULL(COLUMNPROPERTY(pm.id, pm.name, 'IsOutParam'), 1) AS is_output,
  null AS default_value,
  0 AS is_readonly,
  u.name AS type_name,
  u.prec AS type_precision,
  u.scale AS type_scale,
  u.allownulls AS is_nullable,
  s.name AS type_schema_name,
  u.length as type_length,
  CAST((CASE WHEN u.xusertype > 256 THEN 1 ELSE 0 END) AS bit) AS is_user_defined,
  NULL AS xml_schema_collection,
  NULL xml_schema_collection_schema,
  0 AS is_xml_document
FROM dbo.syscolumns pm WITH(NOLOCK)
  LEFT JOIN dbo.sysobjects o WITH(NOLOCK) ON pm.id = o.id
  LEFT JOIN dbo.sysusers AS ssp WITH(NOLOCK) ON ssp.uid = o.uid
  LEFT JOIN dbo.systypes AS u WITH(NOLOCK) ON u.xusertype = pm.xusertype
  INNER JOIN dbo.sysusers AS s WITH(NOLOCK) ON s.uid = u.uid
WHERE (RTRIM(o.xtype)='FN' OR (RTRIM(o.xtype) IN ('IF','TF') AND pm.number > 0)) AND o.status > 0
ORDER BY schema_name, function_name, pm.colid;";

			if (this.IsSqlServer2005OrNewer())
			{
				query = this.PrepareQuery(
@"SELECT
  s.name AS schema_name,
  o.name AS function_name,
  p.name AS parameter_name,
  p.is_output AS is_output,
  CAST(p.default_value AS varchar) AS default_value,
#if(is_2008)#
  p.is_readonly,
#else#
  0 AS is_readonly,
#endif#
  t.name AS type_name,
  p.precision AS type_precision,
  p.scale AS type_scale,
  t.is_nullable,
  t.is_user_defined,
  CASE WHEN t.name IN (N'nchar', N'nvarchar') THEN p.max_length/2 ELSE p.max_length END AS type_length,
  ss.name AS type_schema_name,
  CASE WHEN p.xml_collection_id <> 0 THEN x.name ELSE null END AS xml_schema_collection,
  CASE WHEN p.xml_collection_id <> 0 THEN sss.name ELSE null END AS xml_schema_collection_schema,
  p.is_xml_document AS is_xml_document
FROM sys.parameters AS p WITH(NOLOCK)
  INNER JOIN sys.objects AS o WITH(NOLOCK) ON o.object_id = p.object_id
  INNER JOIN sys.types AS t WITH(NOLOCK) ON p.user_type_id = t.user_type_id
  INNER JOIN sys.schemas AS s WITH(NOLOCK) ON s.schema_id = o.schema_id
  INNER JOIN sys.schemas AS ss WITH(NOLOCK) ON ss.schema_id = t.schema_id
  LEFT JOIN sys.xml_schema_collections AS x WITH(NOLOCK) ON x.xml_collection_id = p.xml_collection_id
  LEFT JOIN sys.schemas AS sss WITH(NOLOCK) ON sss.schema_id = x.schema_id
WHERE o.type IN ('FN','IF','TF','AF','FS','FT')
ORDER BY schema_name, function_name, p.parameter_id;",
					new[] { this.GetIs2008Parameter() }
					);
			}
			return query;
		}

		public override void Read(System.Data.IDataReader reader)
		{
			SqlParameterModel info = new SqlParameterModel(this.GetNamespace());
			var schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
			var functionName = reader.GetString(reader.GetOrdinal("function_name"));
			info.Name = reader.GetString(reader.GetOrdinal("parameter_name"));
			var isOutput = System.Convert.ToBoolean(reader.GetValue(reader.GetOrdinal("is_output")));
			info.Direction = isOutput ? System.Data.ParameterDirection.Output : System.Data.ParameterDirection.Input;
			if (string.IsNullOrEmpty(info.Name))
			{
				info.Name = DbStringsRes.ReturnParamName;
				info.Direction = System.Data.ParameterDirection.Output;
			}
			info.Default = DataReaderHelper.GetValueOrDefault<string>(reader, "default_value", null);
			info.IsReadOnly = System.Convert.ToBoolean(reader.GetValue(reader.GetOrdinal("is_readonly")));
			info.DataType = this.CreateDataTypeReference(reader, "type_name", true);
			this.FillDescribeModel(info, schemaName, functionName);
		}
	}
}
