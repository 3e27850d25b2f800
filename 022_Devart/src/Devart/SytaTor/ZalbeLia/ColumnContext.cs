using System;
using System.Drawing;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes a column name.
	/// </summary>
	public class ColumnContext : ExpressionContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public ColumnContext(CodeContexts id) : base(id)
		{
			// Columns come from the overridable GetColumns, so derived contexts can swap the
			// column types while keeping table sources, aliases and cursor parameters.
			base.AddType(this.GetColumns() | TypesTree.TableSourceTypes | DeclarationType.Alias | DeclarationType.CursorParameter);
		}

		protected virtual BitSet GetColumns()
		{
			return DeclarationType.Column;
		}

		/// <summary>
		/// Used as a shared filter by derived contexts.
		/// </summary>
		public static bool FilterColumns(IDeclaration declaration, ISyntaxContext syntaxContext, Point position = default(Point))
		{
			// When any search criteria are present, every declaration passes.
			bool flag = syntaxContext.SearchCriteria == null || syntaxContext.SearchCriteria.Count == 0;
			bool result;
			if (!flag)
				result = true;
			else
			{
				// Without criteria, only columns and column keywords are restricted.
				if (declaration.Type != DeclarationType.Column && declaration.Type != DeclarationType.ColumnKeyword)
				{
					result = true;
				}
				else
				{
					IDeclaration parent = declaration.Parent;
					bool flag3 = parent == null;
					// A column passes only if it has no parent or belongs to an unnamed query.
					result = (flag3 || parent.Type == DeclarationType.UnnamedQuery);
				}
			}
			return result;
		}
	}
}
