using System;
using System.Drawing;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes an object from the From clause of the data modification language 
	/// instructions.
	/// </summary>
	public class DmlTargetContext : CodeContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DmlTargetContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		/// <param name="types">Declaration types which will be displayed additionally.</param>
		public DmlTargetContext(CodeContexts id, BitSet types = null) : base(id, DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Table | DeclarationType.View | DeclarationType.Synonym | DeclarationType.Database)
		{
			// A null types value adds nothing beyond the fixed set.
			bool flag = types != null;
			if (flag)
			{
				base.AddType(types);
			}
			// Marks the suggested items as column owners.
			base.SetProperty("IsColumnsOwner", true);
		}

		/// <summary>
		/// Provides a method run-time to filter declarations.
		/// </summary>
		/// <param name="declaration">The declaration that is filtered.</param>
		/// <param name="syntaxContext">The current syntax context.</param>
		/// <param name="position">Current position in the document.</param>
		/// <returns>True if the declaration can be used as a table source; otherwise, false.</returns>
		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
		{
			// Variables and parameters are suggested only when they are a table source; scalar
			// ones are never valid DML targets.
			bool flag = declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter;
			bool flag2 = flag;
			bool result;
			if (flag2)
			{
				result = TypesTree.IsTableSource(declaration);
			}
			else
			{
				// All other types go through the base filter.
				result = base.DeclarationFilterPredicate(declaration, syntaxContext, position);
			}
			return result;
		}
	}
}
