using System;
using System.Drawing;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes a constant expression.
	/// </summary>
	public class ConstantExpressionContext : CodeContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ConstantExpressionContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public ConstantExpressionContext(CodeContexts id) : base(id)
		{
			// The keyword filter is the virtual ExcludeFunction, so derived classes can change
			// which function keywords are dropped.
			base.AddType(DeclarationType.Variable | DeclarationType.Constant | DeclarationType.Parameter | DeclarationType.Function | DeclarationType.BuiltInFunction, new Predicate<KeywordItem>(this.ExcludeFunction));
			base.SetProperty("ParameterInfoAllowed", true);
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

		/// <summary>
		/// Aggregate functions are hidden by default; HavingContext and OrderByContext override
		/// this.
		/// </summary>
		protected virtual bool AllowAggregateFunction
		{
			get
			{
				return false;
			}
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
			// Rejected first, before the aggregate check and base filter run.
			bool flag = !this.IsVariableAllowed(declaration);
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				bool flag2 = !this.AllowAggregateFunction;
				if (flag2)
				{
					FunctionDeclaration functionDeclaration = declaration as FunctionDeclaration;
					// The category match ignores case, so "aggregate" and "AGGREGATE" both count.
					bool flag3 = functionDeclaration != null && string.Compare(functionDeclaration.Category, "Aggregate", true) == 0;
					if (flag3)
					{
						return false;
					}
				}
				result = base.DeclarationFilterPredicate(declaration, syntaxContext, position);
			}
			return result;
		}

		/// <summary>
		/// Returns false for a variable or parameter that is a table source when the type filter
		/// holds no table source type other than variables, parameters and synonyms.
		/// </summary>
		protected virtual bool IsVariableAllowed(IDeclaration declaration)
		{
			BitSet bitSet = DeclarationType.Variable | DeclarationType.Parameter;
			// Table source types minus variables, parameters and synonyms.
			BitSet bitSet2 = TypesTree.TableSourceTypes & ~(bitSet | DeclarationType.Synonym);
			bool flag = (declaration.Type & bitSet) != (BitSet)0UL && (base.TypeFilter & bitSet2) == (BitSet)0UL && TypesTree.IsTableSource(declaration);
			return !flag;
		}
	}
}
