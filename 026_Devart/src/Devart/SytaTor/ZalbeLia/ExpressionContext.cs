/*
 * Two layered expression contexts. The constant one offers variables, constants, parameters and
 * functions, with function keywords filtered out; the full one adds synonyms, databases and system
 * data types. Filtering runs from the derived class downward: ExpressionContext decides composite
 * system data types itself, then ConstantExpressionContext rejects table-typed variables and,
 * unless AllowAggregateFunction is overridden to true, aggregate functions, before deferring to
 * CodeContext.
 */
using System;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    public class ConstantExpressionContext : CodeContext
    {
        public ConstantExpressionContext(string name) : base(name)
        {
            AddType(DeclarationType.Variable | DeclarationType.Constant | DeclarationType.Parameter |
                    DeclarationType.Function | DeclarationType.BuiltInFunction, ExcludeFunction);
            SetProperty("ParameterInfoAllowed", true);
        }

        /// <summary>
        /// Subclasses can override this to change which function keywords are dropped.
        /// </summary>
        protected virtual bool ExcludeFunction(KeywordItem keyword)
        {
            return KeywordFilter.ExcludeFunction(keyword);
        }

        /// <summary>
        /// Overridden to true by the HAVING, ORDER BY and select list contexts.
        /// </summary>
        protected virtual bool AllowAggregateFunction => false;

        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext,
            Point position)
        {
            if (!IsVariableAllowed(declaration))
                return false;

            if (!AllowAggregateFunction)
            {
                // The category is compared ignoring case, so "aggregate" matches as well.
                if (declaration is FunctionDeclaration function &&
                    String.Compare(function.Category, "Aggregate", true) == 0)
                    return false;
            }

            return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
        }

        protected virtual bool IsVariableAllowed(IDeclaration declaration)
        {
            var allowedType = DeclarationType.Variable | DeclarationType.Parameter;
            // All table-source kinds except variable, parameter and synonym.
            var tableSourceTypes = (DeclarationType.TableSource & ~allowedType) & ~DeclarationType.Synonym;

            // The check applies only when the context's filter admits none of those kinds. A
            // context that already offers another table-source kind keeps table-valued variables.
            if ((declaration.Type & allowedType) != 0 && (TypeFilter & tableSourceTypes) == 0)
            {
                if (declaration.IsTableSource())
                    return false;
            }

            return true;
        }
    }

    public class ExpressionContext : ConstantExpressionContext
    {
        public ExpressionContext(string name) : base(name)
        {
            AddType(DeclarationType.Synonym | DeclarationType.Database | DeclarationType.SystemDataType);
        }

        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext,
            Point position)
        {
            // Composite system data types skip the base checks and pass only when their properties
            // report HasStaticMembers as true. Non-composite ones take the usual path.
            if (declaration.Type == DeclarationType.SystemDataType && declaration is CompositeDeclaration)
            {
                var properties = declaration.Properties;
                return properties != null && properties.IsPropertySupported("HasStaticMembers") &&
                    properties.GetProperty<bool>("HasStaticMembers");
            }

            return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
        }
    }
}
