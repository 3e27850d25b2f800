/*
 * Context for constant expressions that offers variables, constants, parameters and functions,
 * with function keywords screened by ExcludeFunction and parameter info enabled. Its declaration
 * filter first drops table-source variables and parameters when the type filter holds no
 * table-source type. It then drops aggregate functions unless a derived class allows them, and
 * only then defers to the base filter.
 */
using System;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using SyntaxTree;

namespace Devart.SytaTor.ZalbeLia
{
	public class ConstantExpressionContext : CodeContext
	{
		#region Constructors

		public ConstantExpressionContext(string name)
			: base(name)
		{
            AddType(DeclarationType.Variable | DeclarationType.Constant | DeclarationType.Parameter | DeclarationType.Function | DeclarationType.BuiltInFunction, new Predicate<KeywordItem>(ExcludeFunction));
            SetProperty("ParameterInfoAllowed", true);
		}

		protected virtual bool ExcludeFunction(KeywordItem keyword)
		{
			return KeywordFilter.ExcludeFunction(keyword);
		}

		#endregion

        private const string AggregateCategory = "Aggregate";

		#region Methods
		/// <summary>
		/// Derived contexts return true to keep functions whose category is Aggregate.
		/// </summary>
		protected virtual bool AllowAggregateFunction { get { return false; } }
        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
        {

            var type = declaration.Type;

            if (!IsVariableAllowed(declaration))
                return false;

            if (!AllowAggregateFunction)
            {
                var functionDeclaration = declaration as FunctionDeclaration;

                // The category match ignores case, so "aggregate" and "AGGREGATE" both exclude the
                // function.
                if (functionDeclaration != null)
                    if (string.Compare(functionDeclaration.Category, AggregateCategory, true) == 0)
                        return false;
            }

            return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
        }

        protected virtual bool IsVariableAllowed(IDeclaration declaration)
        {
            var declarationFilter = DeclarationType.Variable | DeclarationType.Parameter;
            // These are the table-source types other than variable, parameter and synonym. If the
            // current TypeFilter holds none of them, a table-typed variable or parameter is
            // rejected.
            var sourceFilter = DeclarationType.TableSource & ~(declarationFilter | DeclarationType.Synonym);
            if ((declaration.Type & declarationFilter) != 0)
                if ((TypeFilter & sourceFilter) == 0)
                    if (declaration.IsTableSource())
                        return false;

            return true;
        }
		#endregion
	}
}
