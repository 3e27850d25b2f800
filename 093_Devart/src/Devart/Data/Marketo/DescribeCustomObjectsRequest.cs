/*
 * Turns a parsed SELECT over a Marketo object into a REST GET request and builds the paging part
 * of its query string. PagedGetRequest walks the WHERE tree. Equality and IN tests become filter
 * parameters, a greater-or-equal test becomes SourceNode, and LIMIT nodes are stored for
 * ResolvePagingCount to evaluate once parameter values are known. BuildQueryString renders the URI
 * builder, then appends nextPageToken, offset and a size parameter. QueryStringBuilder writes
 * name=value pairs, putting '?' before the first pair and '&' before each later one, as tracked by
 * HasParameters; parameter values are left as placeholders and filled in at render time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Devart.Data.Expressions;

namespace Devart.Data.Marketo
{
	#region REQUEST

	internal class PagedGetRequest : ColumnPairWrapper
	{
		private MarketoObjectStore _context;
		private IParameterCollection _parameters;
		private SqlNode _offsetNode;
		private SqlNode _countNode;
		private int _requestedCount;

		public SqlNode SourceNode { get; private set; }

		public string NextPageToken { get; set; }

		public int Offset { get; private set; }

		public int ReturnLimit { get; private set; }

		public override string GetHttpMethod()
		{
			return "GET";
		}

		/// <summary>
		/// When any field has PageTokenParam set, SourceNode starts as a Date constant of
		/// DateTime(1,1,1), the minimum date, so a paged object has a starting point even without a
		/// &gt;= condition; AppendBinary replaces it when the query has one. A _requestedCount of
		/// -1 means no LIMIT was given.
		/// </summary>
		public PagedGetRequest(MarketoObject objectInfo) 
			: base(objectInfo)
		{
			var pagedFields = objectInfo.Fields.Cast<MarketoFieldMetadata>();
			if (pagedFields.Any(field => field.PageTokenParam))
				SourceNode = new SqlConstant(new DateTime(1, 1, 1), SqlDataType.Date);	
			_context = objectInfo.GetContext();
			_offsetNode = null;
			_countNode = null;
			_requestedCount = -1;
		}

		/// <summary>
		/// Builds an id-filtered request from the reader's rows, writing up to objectInfo.Priority
		/// ids from column 0 as a comma-separated list. When columns are given, a fields parameter
		/// is added as well.
		/// </summary>
		public PagedGetRequest(MarketoObject objectInfo, IDataRecordReader reader, out bool hasRows, out bool hasMore, List<SqlColumn> columns = null)
			: base(objectInfo)
		{
			_context = objectInfo.GetContext();
			SourceNode = null;
			_offsetNode = null;
			_countNode = null;
			_requestedCount = -1;
			hasRows = false;
			
			SetUriBuilder(new MarketoUriBuilder(objectInfo));
			
			if (columns != null)
				FilterQueryBuilder.AppendFieldsParameter(GetUriBuilder(), objectInfo, columns);
			
			GetUriBuilder().AppendNamedValue("filterType", "id");
			// The empty value leaves the URI ending in '=', so the ids appended below become the
			// filter values.
			GetUriBuilder().AppendNamedValue("filterValues", string.Empty);
			var first = true;
			var remaining = objectInfo.Priority;
			// remaining is tested before NextResult is called, so no further row is consumed once
			// Priority ids have been taken. Example: Priority 3 with five rows reads three ids,
			// remaining reaches 0 and hasMore is true. With two rows, remaining ends at 1 and
			// hasMore is false.
			for (; remaining > 0 && reader.NextResult(); remaining--)
			{
				hasRows = true;
				int id = reader.GetInt32(0);

				if (!first) GetUriBuilder().AppendText(",");
				GetUriBuilder().AppendText(id.ToString());
				first = false;
			}
			hasMore = remaining == 0;
			// On this path the page size is the object's Priority, and paging starts at offset
			// zero.
			ReturnLimit = GetObject().Priority;
			Offset = 0;
		}

		public void AdvanceOffset(int value)
		{
			// ResolvePagingCount overwrites this offset only when a LIMIT offset node exists.
			Offset = Offset + value;
		}

		private char Separator(bool hasParameters)
		{
			if (!hasParameters) return '?';
			return '&';
		}

		/// <summary>
		/// Paging parameters are appended only when the builder is not ContentOnly. Example: with
		/// Offset 0, ReturnLimit 200 and BatchSize mode, after a rendered query that already holds
		/// a '?', the appended tail is "&amp;batchSize=200".
		/// </summary>
		public string BuildQueryString(IParameterCollection parameters)
		{
			StringBuilder strings = new StringBuilder();
			// Rendering can set HasParameters, as FormatPlaceholder does. The value read after
			// Render therefore shows whether a '?' was written, and restoring the earlier value
			// lets a later call render from the same starting state.
			var hadParameters = GetUriBuilder().HasParameters;
			strings.Append(GetUriBuilder().Render(parameters) as string);
			var more = GetUriBuilder().HasParameters;

			GetUriBuilder().HasParameters = hadParameters;
            
			if (!GetUriBuilder().ContentOnly)
			{
				if (!string.IsNullOrEmpty(NextPageToken))
				{
					strings.Append(Separator(more));
					strings.Append("nextPageToken=");
					strings.Append(System.Uri.EscapeUriString(NextPageToken));
					more = true;
				}

				if (GetObject().Update != PagingMode.None)
				{
					// Offset is sent only when it is nonzero, while the size parameter is always
					// sent once paging is enabled. BatchSize mode uses batchSize; any other mode
					// uses maxReturn.
					if (Offset != 0)
					{
						strings.Append(Separator(more));
						strings.Append("offset=");
						strings.Append(Offset);
						more = true;
					}

					string sizeParameter = GetObject().Update == PagingMode.BatchSize ? "batchSize=" : "maxReturn=";
					strings.Append(Separator(more));
					strings.Append(sizeParameter);
					strings.Append(ReturnLimit);
					more = true;
				}
			}

			return strings.ToString();
		}
		
		private int GetNodeValue(SqlNode node, IParameterCollection parameters)
		{
			// Constants are parsed from their string value. Parameters are looked up by name and
			// unboxed, so the bound value must be a boxed int.
			switch (node.Type)
			{
				case SqlNodeType.Constant:
					return int.Parse(((SqlConstant)node).Value as string);
				case SqlNodeType.Parameter:
					SqlParameter param = (SqlParameter)node;
					return (int)parameters[param.Name].Value;
				default:
					throw new NotImplementedException("GetNodeValue() supports only SqlParameter & SqlConstant");
			}
		}

		/// <returns>-1 when no limit is requested, otherwise the requested record count</returns>
		public int ResolvePagingCount(IParameterCollection parameters)
		{
			// The reset keeps a previous LIMIT from carrying over. Example: Priority 300 with
			// LIMIT 1000 gives a ReturnLimit of 300 and returns 1000. Without a LIMIT, ReturnLimit
			// is 300 and the method returns -1.
			_requestedCount = -1;
			if (_countNode != null)
			{
				ReturnLimit = GetNodeValue(_countNode, parameters);
				_requestedCount = ReturnLimit;
				if (ReturnLimit > GetObject().Priority)
					ReturnLimit = GetObject().Priority;
			}
			else
				ReturnLimit = GetObject().Priority;
			// Without an offset node, Offset keeps its current value, including any changes made
			// by AdvanceOffset.
			if (_offsetNode != null)
				Offset = GetNodeValue(_offsetNode, parameters);
			return _requestedCount;
		}

		/// <summary>
		/// ResolveObject runs before the chained constructor, so the target object comes from the
		/// FROM table's name. LIMIT is only recorded here, and on this path ReturnLimit stays 0
		/// until ResolvePagingCount sets it.
		/// </summary>
		public PagedGetRequest(MarketoObjectStore store, SqlSelect select, IParameterCollection parameters) : this(ResolveObject(store, select))
		{
			_parameters = parameters;
			ColumnValueCollector collector = new ColumnValueCollector(GetObject(), select);
			SetUriBuilder(new FilterQueryBuilder(GetObject(), collector, select, parameters));

			switch (GetObject().Name)
			{
				// LeadChanges asks for every field of the Leads object by API name.
				// FilterQueryBuilder leaves out its usual fields list for this object.
				case "LeadChanges":
					MarketoObject leads = store.GetObject2("Leads");
					var apiNames = leads.Fields.Cast<MarketoFieldMetadata>().Select(field => field.ApiName);
					string fields = string.Join(",", apiNames.ToArray());
					GetUriBuilder().AppendNamedValue("fields", fields);
					break;
				case "FoldersAndPrograms":
				case "Folders":
					GetUriBuilder().AppendNamedValue("maxDepth", "100");
					break;
			}

			if (!GetUriBuilder().ContentOnly && select.Where != null)
				AppendCondition(select.Where);

			if (select.Limit != null)
				ApplyLimit(select.Limit);
		}
		
		private void AppendCondition(SqlNode node)
		{
			// Only binary and IN nodes add anything; any other node type is ignored.
			switch (node.Type)
			{
				case SqlNodeType.Binary:
					AppendBinary(node as SqlBinary);
					break;
				case SqlNodeType.In:
					AppendIn(node as SqlIn);
					break;
			}
		}

		private void AppendFilter(MarketoFieldMetadata field, IEnumerable<SqlNode> exprs, IParameterCollection parameters)
		{
			// Without a FilterName, the field is sent as filterType=ApiName&filterValues=.
			// Otherwise it is sent as FilterName=. The values follow the '=' separated by commas.
			// Constants are formatted now, while parameters become placeholders that are filled in
			// when the builder renders.
			if (string.IsNullOrEmpty(field.FilterName))
			{
				GetUriBuilder().AppendNamedValue("filterType", field.ApiName);
				GetUriBuilder().AppendNamedValue("filterValues", string.Empty);
			}
			else GetUriBuilder().AppendNamedValue(field.FilterName, string.Empty);
			
			var first = true;
			foreach (SqlNode expr in exprs)
			{
				switch (expr.Type)
				{
					case SqlNodeType.Constant:
					case SqlNodeType.Parameter:
						if (!first) GetUriBuilder().AppendText(",");
						GetUriBuilder().AppendNode(expr, (ColumnDefinition)field, parameters);
						first = false;
						break;
					default:
						throw new NotImplementedException("only Parameter & Constant supported");
				}
			}
		}

		private void AppendIn(SqlIn inn)
		{
			// Handles column IN (a, b, ...) by sending every list item as a filter value for that
			// column's field.
			SqlColumn left = inn.Argument as SqlColumn;
			MarketoFieldMetadata field = GetObject().FindField(left.Name);
			AppendFilter(field, inn.Expressions, _parameters);
		}

		private void AppendBinary(SqlBinary bin)
		{
			if (bin == null)
				return;
			switch (bin.Operation)
			{
				// AND recurses into both sides, so a = 1 AND b IN (2, 3) yields two filters; OR
				// and other operators reach the default case and throw.
				case BinaryOperation.And:
					AppendCondition(bin.Left);
					AppendCondition(bin.Right);
					break;
				case BinaryOperation.GreaterThanOrEquals:
					var left = bin.Left as SqlColumn;
					if (left == null) throw new NotImplementedException("Compare GE only for columns");
					var leftField = GetObject().FindField(left.Name);
					// A >= comparison writes no filter; its right side becomes SourceNode, and it
					// is allowed only on the page-token field.
					if (!leftField.PageTokenParam) throw new NotImplementedException("Compare GE only for paged entities");
					SourceNode = bin.Right;
					break;
				case BinaryOperation.Equals:
					var equalsLeft = bin.Left as SqlColumn;
					var field = GetObject().FindField(equalsLeft.Name);
					// Equality on a VirtualFK field adds nothing to the URI.
					if (!field.VirtualFK)
						AppendFilter(field, Enumerable.Repeat(bin.Right, 1), _parameters);
					break;
				default: 
					throw new NotImplementedException("only EQUAL in binary OP");
			}
		}

		private void ApplyLimit(SqlLimit limit)
		{
			// This stores the nodes only; ResolvePagingCount evaluates them later, once parameter
			// values are available.
			if (limit.Offset != null)
				_offsetNode = limit.Offset;
			if (limit.Count != null)
				_countNode = limit.Count;
		}

		/// <summary>
		/// The method is static because it runs in the constructor initializer, before any instance
		/// state exists.
		/// </summary>
		private static MarketoObject ResolveObject(MarketoObjectStore store, SqlSelect select)
		{
			return store.GetObject2((select.From as SqlTable).Name);
		}
	}
	#endregion

	#region STRING OPTIONS

	/// <summary>
	/// Writes Marketo query strings. HasParameters records whether a '?' has already been written,
	/// so the next pair starts with '&amp;'.
	/// </summary>
	internal class QueryStringBuilder : ParameterFormatter
	{
		protected const string FieldsParameter = "fields";

		public bool HasParameters { get; set; }

		public bool QuoteStrings { get; set; }

		public void AppendPathSeparator()
		{
			AppendText("/");
		}

		public void AppendDeleteVerb()
		{
			AppendText("delete");
		}

		public void AppendCustomObjectsPath()
		{
			AppendText("v1/customobjects");
		}

		public void AppendJsonSuffix()
		{
			AppendText(".json");
		}

		public void AppendParameter(SqlParameter node, ColumnDefinition column, IParameterCollection parameters)
		{
			// Places a placeholder at the parameter's index in the collection; the value is
			// substituted when the builder renders.
			int index = parameters.IndexOf(node.Name);
			AddPlaceholder(index, column, null);
		}

		public void AppendConstant(SqlConstant node, ColumnDefinition column)
		{
			string parameterValue = FormatValue(node.Value, column.DbType, column);
			AppendText(parameterValue);
		}

		public void AppendNode(SqlNode node, ColumnDefinition column, IParameterCollection parameters)
		{
			switch (node.Type)
			{
				case SqlNodeType.Parameter:
					AppendParameter((SqlParameter)node, column, parameters);
					break;
				case SqlNodeType.Constant:
					AppendConstant((SqlConstant)node, column);
					break;
				default:
					throw new NotImplementedException("Append(SqlNode) only for SqlConstant and SqlParameter");
			}
		}

		/// <summary>
		/// The name goes through formatting, but value is appended exactly as given.
		/// </summary>
		public void AppendNamedValue(string name, string value)
		{
			AppendSeparator();
			FormatValue2(name, DbType.String, null);
			AppendText("=");
			AppendText(value);
		}

		/// <summary>
		/// The registered placeholder renders as name=value only when its bound parameter is
		/// non-null at render time.
		/// </summary>
		public void AddNamedParameter(int parameterIndex, string name, ColumnMetadata field)
		{
			NamedFieldParameter namedParameter = new NamedFieldParameter(parameterIndex, name, field);

			RegisterPlaceholder(namedParameter);
		}

		public void AddNestedFilter(string name, ValueFormatterBase filter)
		{
			NestedFilterParameter nestedParameter = new NestedFilterParameter(name, filter);

			RegisterPlaceholder(nestedParameter);
		}

		public QueryStringBuilder()
			: base()
		{
			HasParameters = false;
			QuoteStrings = false;
		}

		private void AppendSeparator()
		{
			if (HasParameters)
				AppendText("&");
			else
				AppendText("?");

			HasParameters = true;
		}

		protected override string FormatValue(object value, DbType dbType, ColumnMetadata field)
		{
			// Only string fields with a ParentName that are not FlatSend get double quotes, and
			// null becomes "". The cast assumes that the field is a MarketoFieldMetadata.
			if (QuoteStrings && field != null)
			{
				MarketoFieldMetadata marketoField = field as MarketoFieldMetadata;
				if (!string.IsNullOrEmpty(marketoField.ParentName) && !marketoField.FlatSend && marketoField.DbType == DbType.String)
					return "\"" + (value ?? string.Empty) + "\"";
			}

			return base.FormatValue(value, dbType, field);
		}
		
		protected override string FormatPlaceholder(ValueFormatterBase.Placeholder placeholder, IParameterCollection parameters)
		{
			NamedFieldParameter namedParameter = placeholder as NamedFieldParameter;
			if (namedParameter != null)
			{
				// A null value drops the whole pair, so an unset optional parameter leaves nothing
				// in the URI.
				if (parameters[placeholder.Position].Value == null)
					return "";

				string substring = FormatValue(parameters[placeholder.Position].Value, parameters[placeholder.Position].DbType, placeholder.Descriptor);
				string result = string.Format("{0}{1}={2}", !HasParameters ? "?" : "&", namedParameter.ParameterName, substring);
				HasParameters = true;
				return result;
			}

			NestedFilterParameter nestedParameter = placeholder as NestedFilterParameter;
			if (nestedParameter != null)
			{
				// The nested formatter renders against the same parameter collection.
				string parameterValue = nestedParameter.Filter.Render(parameters).ToString();
				string result = string.Format("{0}{1}={2}", !HasParameters ? "?" : "&", nestedParameter.FilterName, parameterValue);
				HasParameters = true;
				return result;
			}

			return base.FormatPlaceholder(placeholder, parameters);
		}

		#region NESTED

		internal class NamedFieldParameter : ValueFormatterBase.Placeholder
		{
			private string _parameterName;

			public NamedFieldParameter(int parameterIndex, string parameterName, ColumnMetadata field)
				: base(parameterIndex, field, null)
			{
				ParameterName = parameterName;
			}

			public virtual string ParameterName
			{
				get { return _parameterName; }
				set { _parameterName = value; }
			}
		}

		public class NestedFilterParameter : ValueFormatterBase.Placeholder
		{
			private string _filterName;

			private ValueFormatterBase _filter;

			/// <summary>
			/// Position -1 ties the placeholder to no parameter; its text comes entirely from the
			/// nested filter.
			/// </summary>
			public NestedFilterParameter(string filterName, ValueFormatterBase filter)
				: base(-1)
			{
				FilterName = filterName;
				Filter = filter;
			}

			public virtual string FilterName
			{
				get { return _filterName; }
				set { _filterName = value; }
			}

			public ValueFormatterBase Filter
			{
				get { return _filter; }
				private set { _filter = value; }
			}
		}
		#endregion
	}
	
	#endregion
}
