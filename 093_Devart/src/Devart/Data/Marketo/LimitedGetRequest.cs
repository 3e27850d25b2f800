/*
 * Describes a GET read of one object. It keeps the SELECT's columns and its optional LIMIT node,
 * resolves the limit only once parameter values are known, and builds paged requests from records.
 */
using System;
using System.Collections.Generic;
using Devart.Data;
using Devart.Data.Expressions;

namespace Devart.Data.Marketo
{
	internal class LimitedGetRequest : ColumnPairWrapper
	{
		public LimitedGetRequest(MarketoObject entity, SqlSelect select) : base(entity)
		{
			this.columns = select.Columns;
			if (select.Limit != null)
				this.limit = select.Limit.Count;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override string GetHttpMethod()
		{
			return "GET";
		}

		public PagedGetRequest CreateRequest(IDataRecordReader record, out bool firstFlag, out bool secondFlag)
		{
			return new PagedGetRequest(this.GetObject(), record, out firstFlag, out secondFlag, this.columns);
		}

		public int GetLimit(IParameterCollection parameters)
		{
			if (this.limit != null)
				return this.GetNodeValue(this.limit, parameters);
			return -1;
		}

		private int GetNodeValue(SqlNode node, IParameterCollection parameters)
		{
			SqlNodeType nodeType = node.Type;
			if (nodeType == SqlNodeType.Constant)
				return int.Parse((node as SqlConstant).Value as string);
			if (nodeType == SqlNodeType.Parameter)
			{
				SqlParameter parameter = node as SqlParameter;
				return (int)parameters[parameter.Name].Value;
			}
			throw new NotImplementedException("GetNodeValue() supports only SqlParameter & SqlConstant");
		}

		private SqlNode limit;
		private List<SqlColumn> columns;
	}
}
