/*
 * Completion context for column references inside expressions. It extends the expression filter
 * with columns, aliases, DML aliases, cursor parameters, tables and views. Derived classes can
 * replace the column type set through GetColumns, and other contexts reuse FilterColumns as a
 * shared predicate.
 */
using System;
using System.Drawing;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Utils;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using System.Windows;
using Antlr3.Runtime;

namespace Devart.SytaTor.ZalbeLia
{
	public class ColumnContext : ExpressionContext
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnContext"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		public ColumnContext(string name)
			: base(name)
		{
			this.AddType(GetColumns() | DeclarationType.Alias | DeclarationType.DmlAlias | DeclarationType.CursorParameter | DeclarationType.Table | DeclarationType.View);
		}

		#endregion

		#region Methods

		/// <summary>
		/// The constructor calls this, so an override runs before the derived constructor body.
		/// </summary>
		protected virtual BitSet GetColumns()
		{
			return DeclarationType.Column;
		}

		public static bool FilterColumns(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
		{
			// With no search criteria, a column or column keyword that has a parent is kept only
			// when that parent is an unnamed query; everything else passes.
			if (syntaxContext.SearchCriteria == null || syntaxContext.SearchCriteria.Count == 0)
				if (declaration.Type == DeclarationType.Column || declaration.Type == DeclarationType.ColumnKeyword)
					if (declaration.Parent != null)
						return declaration.Parent.Type == DeclarationType.UnnamedQuery;

			return true; 
		}
		#endregion
	}
}
