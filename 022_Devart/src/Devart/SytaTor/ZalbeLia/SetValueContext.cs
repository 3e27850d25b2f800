using System;
using Devart.Shell.Common;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes a value for setting local and 
	/// sytaTor ZalbeLia system variables of different types.
	/// </summary>
	public class SetValueContext : SetContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SetValueContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public SetValueContext(CodeContexts id) : base(id)
		{
			// The keyword filter is virtual so derived classes can change the function exclusion.
			base.AddType(DeclarationType.Function | DeclarationType.BuiltInFunction, new Predicate<KeywordItem>(this.ExcludeFunction));
			base.SetProperty("ParameterInfoAllowed", true);
		}

		/// <summary>
		/// Provides a method run-time to filter declarations.
		/// </summary>
		/// <param name="declaration">The declaration that is filtered.</param>
		/// <param name="syntaxContext">The current syntax context.</param>
		/// <param name="position">Current position in the document.</param>
		/// <returns>True if the declaration can be suggested; otherwise, false.</returns>
		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
		{
			// Variables and parameters always pass, bypassing the base filter even when they are
			// table-typed.
			bool flag = declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter;
			bool result;
			if (flag)
			{
				result = true;
			}
			else
			{
				result = base.DeclarationFilterPredicate(declaration, syntaxContext, position);
			}
			return result;
		}

		/// <summary>
		/// Provides a method to exclude keywords.
		/// </summary>
		/// <param name="keyword">The keyword that is excluded.</param>
		/// <returns>True if the keyword should be excluded; otherwise, false.</returns>
		protected virtual bool ExcludeFunction(KeywordItem keyword)
		{
			return KeywordFilter.ExcludeFunction.Invoke(keyword);
		}
	}
}
