using System.Drawing;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes the Select clause.
	/// </summary>
	public class SelectColumnContext : ColumnContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SelectColumnContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public SelectColumnContext(CodeContexts id) : base(id)
		{
			// Column keywords are added with table sources and aliases as their owner types.
			base.AddType(DeclarationType.ColumnKeyword, null, TypesTree.TableSourceTypes | DeclarationType.Alias);
			base.SetProperty("ValidateTableVariable", true);
			base.SetProperty("GroupColumnsByTables", true);
			base.SetProperty("IsSelectStatement", true);
		}

		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
		{
			// The shared column filter runs first, and the base filter runs only if it passes.
			return ColumnContext.FilterColumns(declaration, syntaxContext, position) && base.DeclarationFilterPredicate(declaration, syntaxContext, position);
		}
	}
}
