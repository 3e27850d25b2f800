using System;
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace o9CP
{
	class FunctionParametersReader : v9HM
	{
		public FunctionParametersReader(string t, string sts)
			: base("FunctionParameters", t, sts, DbObjectType.Function, DbObjectType.TableValuedFunction, DbObjectType.Aggregate)
		{
		}
		public override string GetQuery(string p)
		{
			string commandText = @"SELECT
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
WHERE (RTRIM(o.xtype)='FN' OR (RTRIM(o.xtype) IN ('IF','TF') AND pm.number > 0)) AND o.status > 0 AND o.name = N{0} AND ssp.name = N{1}
ORDER BY schema_name, function_name, pm.colid;";

			if (!IsVersion2000())
			{
				commandText = LocalizeQuery(@"SELECT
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
WHERE o.type IN ('FN','IF','TF','AF','FS','FT') AND o.name = N{0} AND s.name = N{1}
ORDER BY schema_name, function_name, p.parameter_id;",
					new KeyValuePair<string, object>("is_2008", IsVersion2008()));
			}
			return String.Format(commandText,
				Name.Quote().SqlValue,
				ObjectSchema.Quote().SqlValue);
		}

		public override void Read(IDataReader r)
		{
			var p = new SqlParameterModel(GetUpper());
			var s = r.GetString(r.GetOrdinal("schema_name"));
			var f = r.GetString(r.GetOrdinal("function_name"));
			p.Name = r.GetString(r.GetOrdinal("parameter_name"));
			bool isOutput = Convert.ToBoolean(r.GetValue(r.GetOrdinal("is_output")));
			p.Direction = isOutput ? ParameterDirection.Output : ParameterDirection.Input;
			if (String.IsNullOrEmpty(p.Name))
			{
				p.Name = DbStringsRes.ReturnParamName;
				p.Direction = ParameterDirection.Output;
			}
			p.Default = r.GetValueOrNull<string>("default_value", null);
			p.IsReadOnly = Convert.ToBoolean(r.GetValue(r.GetOrdinal("is_readonly")));
			p.DataType = ReadDataType(r, "type_name", true);
			AttachModel(p, s, f);
		}
	}
}
