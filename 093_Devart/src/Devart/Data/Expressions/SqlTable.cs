/*
 * Models a named table input. New instances are scoped. CustomQuery can carry a defining query,
 * which IsDefiningQuery detects, and Accept dispatches to VisitTable.
 */
using Devart.Data.Expressions;
using System;

namespace Devart.Data.Expressions
{
	[System.Diagnostics.DebuggerDisplay("{Type} : {Alias}, {Name}")]
	internal sealed class SqlTable : SqlInput
	{
		internal SqlTable()
			: base(SqlNodeType.Table)
		{
			// Scoped is set here, so every constructor, including the one Clone uses, gives a
			// scoped table.
			this.Scoped = true;
		}

		internal SqlTable(string name)
			: this()
		{
			this.Name = name;
		}

		internal bool IsDefiningQuery
		{
			get { return !string.IsNullOrEmpty(CustomQuery); }
		}

		/// <summary>
		/// Only Alias and Name are copied; Scoped comes from the constructor and CustomQuery stays
		/// null in the copy.
		/// </summary>
		public override object Clone()
		{
			var st = new SqlTable
			{
				Alias = Alias,
				Name = Name
			};
			return st;
		}

		internal override SqlNode Accept(SqlRewriter visitor)
		{
			return visitor.VisitTable(this);
		}

		internal override void Accept(SqlVisitor visitor)
		{
			visitor.VisitTable(this);
		}

		internal string Name;
		internal string CustomQuery;
	}
}
