/*
 * Holds one InternalOperation and a list of changed tables, each pairing a database object with a
 * collection of expressions, plus two string constants.
 */
using System.Collections.Generic;
using Devart.Shell.Common.Hierarchy;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
	internal class OperationCacheItem
	{
		public const string OperationInvalidated = "OperationInvalidated";
		public const string OperationMultiChange = "OperationMultiChange";
		
		private InternalOperation internalOperation;

		public InternalOperation InternalOperation
		{
			get { return internalOperation; }
			set { internalOperation = value; }
		}

		private List<ChangedTable> changedTables;

		public List<ChangedTable> ChangedTables
		{
			get { return changedTables; }
			set { changedTables = value; }
		}
	}

	internal class ChangedTable
	{
		private IDbObject dbTable;

		public IDbObject DbTable
		{
			get { return dbTable; }
			set { dbTable = value; }
		}

		/// <summary>
		/// Set only through the constructor, which keeps the caller's collection reference.
		/// </summary>
		private ICollection<Expression> tables;

		public ICollection<Expression> Tables
		{
			get { return tables; }
		}

		public ChangedTable(IDbObject dbTable, ICollection<Expression> tables)
		{
			this.dbTable = dbTable;
			this.tables = tables;
		}
	}
}
