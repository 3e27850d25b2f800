/*
 * Holds three parts of the Marketo query path. DraftStatusReader opens a second paged reader over
 * the same request, with its status parameter forced to draft. ActivityReader first buffers lead
 * ids from a fixed activity query, then pages through results derived from them and trims the
 * pages to a row limit. InClauseRewriter walks a SELECT tree and keeps only the filters, limits
 * and shapes it accepts, folding OR-chains of equalities and small integer BETWEEN ranges into IN
 * lists. Anything else raises a shared unsupported flag, which also clears the statement's LIMIT
 * at the end.
 */
using System;

using System.Collections.Generic;

using System.Collections;

using System.Linq;




using System.Data.Common;

using Devart.Data;

using Devart.Data.Expressions;

using Devart.Data.Marketo.Types;


using Devart.Common;

using Devart.Common.Devart.Data.SqlShim1334925;

using Newtonsoft.Json.Linq;


namespace Devart.Data.Marketo

{
	internal class DraftStatusReader : MarketoPagedReader

	{
        private MarketoFieldMetadata _props;

        private MarketoFieldMetadata _list;

        private MarketoPagedReader _addHandler;
        private Dictionary<int, JToken> _batchPull; // the draft rows by id (no other member names it)

        public DraftStatusReader(IMarketoClient client, PagedGetRequest request, IParameterCollection sourceParameters, ColumnInfoCollection columns)
            : base(client, request, sourceParameters, columns)

        {
            _batchPull = new Dictionary<int, JToken>();
            _list = request.GetObject().FindKeyField();

            _props = request.GetObject().FindField("Status");
            string tempParam = "@p_status";

            // The caller's parameters are copied so that the draft value can be set on the copy
            // alone.
            ParameterCollection parameters = new ParameterCollection();

            foreach (IParameter p in sourceParameters)
                parameters.Add(p.Name, p.DbType, p.Value);

            parameters[tempParam].Value = "draft";

            // Once the copy exists, the caller's own status value is cleared, so the two readers
            // run with different status filters.
            sourceParameters[tempParam].Value = null;

            // The second reader shares the client, request and columns with this one; only its
            // parameters differ.
            _addHandler = new MarketoPagedReader(client, request, parameters, columns);

            LoadNextPage();
        }
    }


	internal class ActivityReader : MarketoJsonReader 

	{

		private IDataRecordReader _request;

		private LimitedGetRequest _experssion;

		private IMarketoClient _con;

		/// <summary>
		/// Rows the request's limit still allows. A negative value means pages are never trimmed.
		/// </summary>
		private int _left;


		#region Constructor and cursor

		public ActivityReader(IMarketoClient client, LimitedGetRequest request, ColumnInfoCollection columns, IParameterCollection parameters):

			base(client, request.GetObject(), columns, 0)

        {
			// The lead-id reader is built before the first page, because every page request is
			// derived from it.
			_request = CreateRequest(client);

			_con = client; 

			_experssion = request;

			int size = request.GetLimit(parameters);

			_left = size;

            LoadNextPage();
		}


		IDataRecordReader CreateRequest(IMarketoClient client)

		{

			// The inner query selects LeadId from Activities where ActivityTypeId equals a fixed
			// type id and ActivityDate is on or after the smallest DateTime. It is read in
			// buffered mode.
			MarketoObject s = client.ToDataReader().GetObject2("Activities");

			var result = new SqlSelect(); 

	        result.From = new SqlTable(s.Name);

            result.Columns = new List<SqlColumn>() { new SqlColumn() { Name = "LeadId", TableName = s.Name, ColumnType = SqlDataType.Int32 } };



			SqlBinary isNeededType = new SqlBinary(BinaryOperation.Equals,

				new SqlColumn() { Name = "ActivityTypeId"}, new SqlConstant(12, SqlDataType.Int32));



			SqlBinary greaterCond = new SqlBinary(BinaryOperation.GreaterThanOrEquals,

				new SqlColumn() { Name = "ActivityDate"}, new SqlConstant(new DateTime(1,1,1), SqlDataType.DateTime));



			result.Where = new SqlBinary(BinaryOperation.And, greaterCond, isNeededType);

            return new SelectCommand(client, result, true).Read(null, FetchMode.Buffered);
        }

		#endregion Constructor and cursor
		
        protected override bool LoadNextPage()
        {

			bool directCursor;

			// The limited request decides from the lead-id reader whether a page can be fetched,
			// and sets hasMorePages through its out parameter.
			PagedGetRequest pageRequest = _experssion.CreateRequest(_request, out directCursor, out hasMorePages);



			if (directCursor)

			{
                MarketoResponse statement = _con.FetchPage(pageRequest, null);
                _rows = statement.Result;

                rowCount = _rows.Count;
                position = -1;


				// Example with a limit of 250 and pages of 200 rows: the first page keeps 200 rows
				// and leaves 50. The second page is cut to 50 rows, hasMorePages turns false, and
				// the remainder reaches 0.
				if (_left >= 0)

				{

					if (rowCount >= _left)

					{

						rowCount = _left;

						hasMorePages = false;

					}

					_left -= rowCount;

				}


				return true;

			}

			else
			{
                // When no page request can be made, the reader is emptied and reports no further
                // pages.
                rowCount = 0;
                position = -1;
                hasMorePages = false;
				return false;
			}
		

        }
    }


	internal class InClauseRewriter : SqlRewriter

	{

		#region private fields

		MarketoObjectStore _con;

		/// <summary>
		/// The object named in the FROM clause of the select being rewritten. VisitLimit and the
		/// key count read it, so VisitSelect sets it first.
		/// </summary>
		MarketoObject tableSource;

		/// <summary>
		/// Counts equality filters on complex virtual foreign keys. VisitSelect compares this count
		/// with the number of virtual-key fields on the table.
		/// </summary>
		int askedTime;

		/// <summary>
		/// Cache for GetAttribute, holding the object last looked up by a column's table name.
		/// </summary>
		MarketoObject lastTableSource;



		/// <summary>
		/// Column names paired with the comparison already accepted for them. A second filter on
		/// the same name is rejected.
		/// </summary>
		List<KeyValuePair<string, string>> filters;

		/// <summary>
		/// Only ResetBuilder sets this flag and nothing clears it. The filters and the counter also
		/// carry over between visits on one instance.
		/// </summary>
		bool limitException;



		#endregion private fields


		public bool IsUnsupported { get { return limitException; } }

		public InClauseRewriter(MarketoObjectStore store)

		{

			_con = store;

			limitException = false;

			filters = new List<KeyValuePair<string, string>>();

		}


		/// <summary>
		/// Marks the statement unsupported and drops the collected filters. Callers then return
		/// null, which cuts the offending subtree.
		/// </summary>
		void ResetBuilder()

		{

			limitException = true;

			filters = new List<KeyValuePair<string, string>>();

		}


		#region Visit

		/// <summary>
		/// None of these constructs can be sent as a filter, so each one drops its node and flags
		/// the whole statement.
		/// </summary>
		internal override SqlNode VisitBetween(SqlBetween expr)

		{

			ResetBuilder();

			return null;

		}


		internal override SqlNode VisitInsert(SqlInsert node)

		{

			ResetBuilder();

			return null;

		}


		internal override SqlNode VisitDelete(SqlDelete node)

		{

			ResetBuilder();

			return null;

		}


		internal override SqlNode VisitUpdate(SqlUpdate node)

		{

			ResetBuilder();

			return null;

		}


		internal override SqlNode VisitAggregateFunction(SqlAggregateFunction expr)

		{

			ResetBuilder();

			return null;

		}


		internal override SqlNode VisitUnion(SqlUnion expr)

		{

			ResetBuilder();

			return null;

		}


		internal override SqlNode VisitExists(SqlExists expr)

		{

			ResetBuilder();

			return null;

		}


		internal override SqlNode VisitUnary(SqlUnary expr)

		{

			ResetBuilder();

			return null;

		}


		internal override SqlNode VisitLike(SqlLike expr)

		{

			ResetBuilder();

			return null;

		}


		internal override SqlNode VisitJoin(SqlJoin expr)

		{

			ResetBuilder();

			return null;

		}


		internal override SqlNode VisitColumn(SqlColumn expr)

		{

			// A computed column cannot be matched to a field, so it is treated like the
			// unsupported constructs above.
			if (expr.IsExpression)

			{

				ResetBuilder();

				return null;

			}


			return base.VisitColumn(expr);

		}

		#endregion Visit

	
		#region Make IN

		/// <summary>
		/// Walks an OR tree with an explicit stack. Example: a = 1 OR a = 2 pushes the left
		/// equality and then the right, so the right pops first and the result is a IN (2, 1). Any
		/// other operator, a non-binary OR side, a non-constant value or a second column name
		/// aborts the conversion.
		/// </summary>
		bool ToIn(SqlBinary eq, out SqlIn result)

		{

			result = null;

			if (eq == null)

				return false;



			#region create SqlIn

			Stack<SqlBinary> stack = new Stack<SqlBinary>();

			stack.Push(eq);

			while (stack.Count > 0)
            {
                SqlBinary current = stack.Pop();

                switch (current.Operation)
				{

					case BinaryOperation.Equals:

						// Normalization swaps the operands of the node in place so the column sits
						// on the left. VisitSelect passes in a clone, so the caller's tree is not
						// touched.
						if (!NormalizeEquals(ref current.Left, ref current.Right))

							return false;



						SqlColumn currColumn = (SqlColumn)current.Left;

						if (result == null)

							result = new SqlIn(currColumn, new List<SqlNode>(), null);

						else if (currColumn.Name != ((SqlColumn)result.Argument).Name)

							return false;



						result.Expressions.Add(current.Right);

						break;



					case BinaryOperation.Or:

						if (current.Left.Type != SqlNodeType.Binary || current.Right.Type != SqlNodeType.Binary)

							return false;



						stack.Push((SqlBinary)current.Left);

						stack.Push((SqlBinary)current.Right);

						break;



					default:

						return false;

				}

			}



			// A lone equality stays a plain comparison; only two or more values produce an IN.
			if (result.Expressions.Count <= 1)

				return false;

			#endregion

			return true;

		}


		bool ToIn(SqlBetween bt, out SqlIn result)

		{

			result = null;

			if (bt == null)

				return false;



			// Only column BETWEEN constant AND constant is expanded, and only on byte, Int16 or
			// Int32 columns.
			if (!(bt.Argument is SqlColumn) || !(bt.Begin is SqlConstant) || !(bt.End is SqlConstant))

				return false;



			SqlColumn column = bt.Argument as SqlColumn;

			if (column.ColumnType != SqlDataType.Byte &&

				column.ColumnType != SqlDataType.Int16 &&

				column.ColumnType != SqlDataType.Int32)

				return false;



			int start = 0, end = 0;

			try 

			{

				// A value that Convert cannot turn into an int throws, and the catch keeps the
				// BETWEEN.
				start = Convert.ToInt32(((SqlConstant)bt.Begin).Value);

				end = Convert.ToInt32(((SqlConstant)bt.End).Value);

			} 

			catch

			{

				return false;

			}



			// A range wider than the 300 values the service takes in one filter stays a BETWEEN.
			if ((long)end - start >= 300)
				return false;

			// Example: BETWEEN 3 AND 5 gives IN (3, 4, 5). If end is below start, the span is
			// negative, the loop never runs and the list stays empty. The long subtraction and the
			// long counter keep both the span and i++ from overflowing at the int limits.
			result = new SqlIn(column, new List<SqlNode>(), null);

			for (long i = start; i <= end; ++i)

				result.Expressions.Add(new SqlConstant((int)i));



			return true;

		}


		#endregion Make IN


		internal override SqlNode VisitSelect(SqlSelect expr1)

		{

			// Works on a clone, so the in-place swaps in ToIn and the rewrites below leave the
			// caller's statement unchanged.
			SqlSelect expr = (SqlSelect)expr1.Clone();

			SqlTable table = expr.From as SqlTable;

			if (table == null)

			{

				ResetBuilder();

				return null;

			}

			// tableSource is set before the base visit, because VisitLimit and the key count read
			// it.
			tableSource = _con.GetObject2(table.Name);


			#region SqlIn
			SqlIn newIn;

			// The whole WHERE is tried first. Otherwise each side of a top-level binary is tried
			// in turn, and each later check reads the WHERE as rebuilt by the earlier ones.
			if (expr.Where != null)

				if (ToIn(expr.Where as SqlBinary, out newIn)) expr.Where = newIn;

				else if (ToIn(expr.Where as SqlBetween, out newIn)) expr.Where = newIn;

				else if (expr.Where is SqlBinary)
				{

					if (ToIn(((SqlBinary)expr.Where).Left as SqlBinary, out newIn))

						expr.Where = new SqlBinary(((SqlBinary)expr.Where).Operation, newIn, ((SqlBinary)expr.Where).Right);



					if (ToIn(((SqlBinary)expr.Where).Right as SqlBinary, out newIn))

						expr.Where = new SqlBinary(((SqlBinary)expr.Where).Operation, ((SqlBinary)expr.Where).Left, newIn);



					if (ToIn(((SqlBinary)expr.Where).Left as SqlBetween, out newIn))

						expr.Where = new SqlBinary(((SqlBinary)expr.Where).Operation, newIn, ((SqlBinary)expr.Where).Right);



					if (ToIn(((SqlBinary)expr.Where).Right as SqlBetween, out newIn))

						expr.Where = new SqlBinary(((SqlBinary)expr.Where).Operation, ((SqlBinary)expr.Where).Left, newIn);
				}


			#endregion SqlIn



            SqlSelect _expr = base.VisitSelect(expr) as SqlSelect;



			#region remove DISTINCT, ORDER BY
			// DISTINCT and ORDER BY are stripped from the result, and either one flags the
			// statement.
			if (_expr.IsDistinct)
            {

				_expr.IsDistinct = false;

				ResetBuilder();
            }



			if (_expr.HasOrderBy)
            {

				_expr.OrderBy = null;

				ResetBuilder();

			}
            #endregion remove DISTINCT, ORDER BY



			#region Count key params
			// Once a complex virtual-key equality has been seen, every virtual-key field of the
			// table needs one, or the whole WHERE is dropped. Example: two such fields but one
			// filter gives 1 != 2.
			if (askedTime > 0)

			{

				int keyparams = tableSource.Fields.Cast<MarketoFieldMetadata>().Where(IsFK).Count();
                if (askedTime != keyparams)
                {

					_expr.Where = null;

                    ResetBuilder();

                }
			}
            #endregion



            // A flagged statement also loses its LIMIT, whatever VisitLimit returned.
            if (IsUnsupported)

                _expr.Limit = null;



            return _expr;

		}


        MarketoFieldMetadata GetAttribute(SqlColumn column)
        {
            // Reuses the cached object while consecutive columns name the same table.
            if (lastTableSource == null || lastTableSource.Name != column.TableName)
                lastTableSource = _con.GetObject2(column.TableName);

            return lastTableSource.FindField(column.Name);
        }


        internal override SqlNode VisitLimit(SqlLimit expr)
        {

            SqlLimit LIMIT = expr.Clone() as SqlLimit;

            

			#region define flags
			// An offset needs offset paging; a count needs any paging mode other than None.
			bool first1 = tableSource.Update == PagingMode.OffsetPaging;

            bool second1 = tableSource.Update != PagingMode.None;

            #endregion define flags

                // These objects accept no LIMIT at all.
                switch (tableSource.Name)

                {
                    case "Activities":

                    case "FolderContents":

                    case "ActivityAttributes":

                    case "ActivityTypeAttributes":
                        ResetBuilder();
                        return null;

                }



				if (first1 || second1)
				{
                    #region check params
                    if (LIMIT.Offset != null)

					{

                        // Offset and count must each be a constant or a parameter; otherwise the
                        // limit is dropped and the statement flagged.
                        bool ok = IsSingleConstant(LIMIT.Offset);

                        if (!ok || !first1)

                        {
                            ResetBuilder();

                            return null;
                        }

					}



					if (LIMIT.Count != null)

					{

						bool ok = IsSingleConstant(LIMIT.Count);

						if (!ok || !second1)

						{

							ResetBuilder();

							return null;

						}

					}

                    #endregion check params

                    return LIMIT;
                }



                // An object with no paging mode cannot take a limit.
                ResetBuilder();

					return null;

        }



        #region Other Visit

        #region Operators
        internal override SqlNode VisitBinary(SqlBinary binary)
        {

			SqlBinary result = (SqlBinary)binary.Clone();

            // A constant on the left is moved to the right together with the mirrored operator.
            if ((result.Operation == BinaryOperation.GreaterThanOrEquals || result.Operation == BinaryOperation.LessThanOrEquals)
                && result.Left.Type != SqlNodeType.Column && result.Right.Type == SqlNodeType.Column)
                result = new SqlBinary(result.Operation == BinaryOperation.GreaterThanOrEquals ? BinaryOperation.LessThanOrEquals : BinaryOperation.GreaterThanOrEquals, result.Right, result.Left);

            // Example: 5 >= Age arrives here as Age <= 5.
            switch (result.Operation)
            {

                #region And
                case BinaryOperation.And:

                    // Both sides of AND are rewritten. A side that comes back null is dropped and
                    // the statement flagged, while the other side is kept. If both are null, the
                    // switch falls through to the flag and the null return below.
                    result.Left = Visit(result.Left);

                    result.Right = Visit(result.Right);



                    bool leftVisit = result.Left != null;

                    bool rightVisit = result.Right != null;

                    if (leftVisit && rightVisit)

                        return result;



                    else

                        if (leftVisit)

                    {

                        ResetBuilder();

                        return result.Left;

                    }

                    else

                        if (rightVisit)

                    {

                        ResetBuilder();

                        return result.Right;

                    }

                    break;
                #endregion And



                #region Operations

                case BinaryOperation.Equals:

                    if (NormalizeEquals(ref result.Left, ref result.Right))

                    {

                        SqlColumn column = result.Left as SqlColumn;

                        var props = GetAttribute(column);

                        // A column that already has a filter cannot take another one, whatever its
                        // operator.
                        if (filters.Exists(parpair => parpair.Key == props.Name))

                        {

                            ResetBuilder();

                            return null;

                        }



                        // A primary-key equality is accepted only as the first filter, and only
                        // when the object is synced or the key is filterable.
                        if (props.IsPrimaryKey)

                        {

                            if (filters.Count == 0)

                                if (tableSource.IsSynced || props.IsFilterable)

                                {

                                    filters.Add(new KeyValuePair<string, string>(props.Name, "Equals"));

                                    return result;

                                }

                            ResetBuilder();

                            return null;

                        }

                        // Counts complex virtual-key equalities for the check in VisitSelect.
                        if (props.VirtualFK && props.IsComplex) ++askedTime;

                            if (!String.IsNullOrEmpty(props.FilterName) || props.IsFilterable || props.VirtualFK)

                        {

                            filters.Add(new KeyValuePair<string, string>(props.Name, "Equals"));

                            return result;

                        }

                    }

                    break;

                case BinaryOperation.GreaterThanOrEquals:

                    if (NormalizeEquals(ref result.Left, ref result.Right))

                    {

                        SqlColumn column = result.Left as SqlColumn;

                        if (column != null)

                        {

                            var props = GetAttribute(column);

                            // A >= on the Leads createdAt field is taken either as the first
                            // filter or after a single <= filter keyed Created At. Each break here
                            // leaves the switch and reaches the flag below.
                            if (props.IsFilterable && props.Table.Name == "Leads"&& props.ApiName =="createdAt")

                            {

                                if (filters.Count != 0)

                                {

                                    if (filters.Count != 1) break;

                                    if (filters.First().Key != "Created At") break;

                                    if (filters.First().Value != "LessThanOrEquals") break;

                                }



                                filters.Add(new KeyValuePair<string, string>(props.Name, "GreaterThanOrEquals"));

                                return result;
                            }



                            // A page-token field accepts >= once, and it is recorded as Equals.
                            if (props.PageTokenParam && !filters.Exists(parpair => parpair.Key == props.Name))

                            {

                                filters.Add(new KeyValuePair<string, string>(props.Name, "Equals"));

                                return result;

                            }

                        }

                    }

                    break;



                case BinaryOperation.LessThanOrEquals:

                    if (NormalizeEquals(ref result.Left, ref result.Right))

                    {

						var column = result.Left as SqlColumn;

		                if (column != null)
		                {
							var props = GetAttribute(column);
							// Mirrors the >= case: a <= on createdAt is taken first, or after one
							// >= filter keyed Created At.
							if (props.IsFilterable && props.Table.Name == "Leads" && props.ApiName == "createdAt")
			                {
								if (filters.Count != 0)
								{
									if (filters.Count != 1) break;

									if (filters.First().Key != "Created At") break;

									if (filters.First().Value != "GreaterThanOrEquals") break;
								}



								filters.Add(new KeyValuePair<string, string>(props.Name, "LessThanOrEquals"));

								return result;
			                }
		                }
                    }

                    break;
                #endregion Operations
            }



            // Every case that breaks out, and any other operator, ends here.
            ResetBuilder();

            return null;
        }

        internal override SqlNode VisitIn(SqlIn expr)

        {

			#region check one safe condition

			SqlIn result = expr.Clone() as SqlIn;



			// Passes only a literal list on a filterable or filter-named column that is not a
			// virtual key, with every item a constant or a parameter. An accepted IN is not
			// recorded in the filters.
			if (!result.IsSubquery)

			{

				SqlColumn column = result.Argument as SqlColumn;

				if (column != null)

				{

					var props = GetAttribute(column);



					if (props.IsFilterable || !String.IsNullOrEmpty(props.FilterName))

						if (!props.VirtualFK)

						{

							#region correct expressions

							foreach (var item in result.Expressions)

							{

								switch (item.Type)

								{

									case SqlNodeType.Constant:

									case SqlNodeType.Parameter:

										continue;
									default:
                                        ResetBuilder();

                                        return null;

								}

							}
                            #endregion correct expressions
                            
                            return result;

                        }

				}

			}
            
				#endregion check one safe condition

				ResetBuilder();

				return null;

        }
        #endregion Operators



		#region SqlNode

		bool IsSingleConstant(SqlNode node)

        {
            SqlNodeType type = node.Type;

            // Parameters are accepted wherever a constant is.
            return type == SqlNodeType.Constant || type == SqlNodeType.Parameter;

        }

        /// <summary>
        /// Swaps the references when the left side is not a column, and the swap stays even when
        /// false is returned. Example: 5 = Id becomes Id = 5 and returns true.
        /// </summary>
        bool NormalizeEquals(ref SqlNode left, ref SqlNode right)

		{

			#region Normalize

			if (left.Type != SqlNodeType.Column)

			{

				SqlNode temp = left;

				left = right;

				right = temp;

			}



			return left.Type == SqlNodeType.Column && IsSingleConstant(right);

			#endregion Normalize

		}


        #endregion SqlNode

        #region MarketoSpecificFilters

        /// <summary>
        /// Predicate for the virtual-key count in VisitSelect.
        /// </summary>
        static bool IsFK(MarketoFieldMetadata column)
        {
            return column.VirtualFK;
        }



        #endregion MarketoSpecificFilters

        #endregion Other Visit

    }
}
