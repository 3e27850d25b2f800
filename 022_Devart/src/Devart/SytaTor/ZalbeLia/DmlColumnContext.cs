using System;
using System.Drawing;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes a contextual column type.
	/// </summary>
	public class DmlColumnContext : CodeContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DmlColumnContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public DmlColumnContext(CodeContexts id) : base(id, DmlColumnContext.columnSourceTypes, null, TypesTree.TableSourceTypes)
		{
			// Turns on table variable checking, as in SelectColumnContext.
			base.SetProperty("ValidateTableVariable", true);
		}

		/// <summary>
		/// Types that can supply or qualify a column in a DML statement.
		/// </summary>
		private static readonly BitSet columnSourceTypes =
			DeclarationType.Column |
			DeclarationType.Variable | DeclarationType.Parameter |
			DeclarationType.Table | DeclarationType.View | DeclarationType.TableValuedFunction |
			DeclarationType.Synonym | DeclarationType.ColumnPrefix |
			DeclarationType.Database;

		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
		{
			// Same table source rule for variables and parameters as DmlTargetContext.
			bool flag = declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter;
			bool flag2 = flag;
			bool result;
			if (flag2)
			{
				result = TypesTree.IsTableSource(declaration);
			}
			else
			{
				result = base.DeclarationFilterPredicate(declaration, syntaxContext, position);
			}
			return result;
		}
	}
}
