/*
 * Sets up a table-column context that offers columns. Its extra type sets include variables,
 * parameters and schemas. The filter keeps a variable or parameter only if it is a table source.
 */
using System.Runtime.CompilerServices;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace TableColumnContexts
{
	internal class TableSourceColumnContext : TableColumnContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TableSourceColumnContext(string name)
			: base(name)
		{
			base.AddType(DeclarationType.Column, DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Schema, DeclarationType.Variable | DeclarationType.Parameter);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
		{
			// For a variable or parameter, IsTableSource is the only check, and the base filter is
			// bypassed. Every other declaration type goes to the base filter.
			return (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter) ? declaration.IsTableSource() : base.DeclarationFilterPredicate(declaration, syntaxContext, position);
		}
	}
}
