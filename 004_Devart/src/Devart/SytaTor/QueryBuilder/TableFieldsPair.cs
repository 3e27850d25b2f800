/*
 * Pairs a database object with a collection of expressions. Both are set only by the constructor
 * and kept as passed, without copying the collection.
 */
using System.Collections;
using System.Collections.Generic;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.LanguageService;
using Devart.Shell;

namespace Devart.SytaTor.QueryBuilder
{
	internal class TableFieldsPair
	{
		private IDbObject _table;
		private ICollection<Expression> _tables;

		public TableFieldsPair(IDbObject table, ICollection<Expression> tables)
		{
			this.Table = table;
			this.Tables = tables;
		}
        
		public IDbObject Table
		{
			get {return this._table;}
			private set {this._table = value;}
		}

		public ICollection<Expression> Tables
		{
			get {return this._tables;}
			private set {this._tables = value;}
		}
	}
}
