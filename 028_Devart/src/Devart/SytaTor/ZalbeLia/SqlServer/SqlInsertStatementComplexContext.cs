/*
 * Context for the complex part of an INSERT statement, built on the DML column context with
 * parameters, variables and system variables added under KeywordFilter.ExcludeFunction. Its filter
 * holds one piece of mutable state, allowTableValued, which flips the first time a table-valued
 * declaration is filtered. Results for later declarations therefore depend on the order they are
 * checked in. CopyTo carries the flag into copies, so a copy continues in the same mode.
 */
using System.Drawing;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    public class SqlInsertStatementComplexContext : SqlDmlColumnContext
    {
        public SqlInsertStatementComplexContext(string name)
            : base(name)
        {
            this.AddType(DeclarationType.Parameter | DeclarationType.Variable | DeclarationType.SystemVariable, KeywordFilter.ExcludeFunction);
            this.SetProperty(SqlContextProps.ParameterInfoAllowed, true);
        }

        /// <summary>
        /// Starts false for each new instance; nothing in this class sets it back to false.
        /// </summary>
        private bool allowTableValued;

        /// <summary>
        /// Table-valued functions and synonyms or prefixes resolving to them are always hidden. Once
        /// one was seen, the flag stays set and only variables pass; before that, variables are hidden
        /// and other declarations pass the base filter.
        /// </summary>
        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
        {
            if (TableValuedGroup(declaration))
            {
                allowTableValued = true;
                return false;
            }

            // The base filter runs only for declarations that are not table-valued, and its
            // rejection holds in both modes.
            if (!base.DeclarationFilterPredicate(declaration, syntaxContext, position))
            {
                return false;
            }

            bool isVariable = declaration.Type == DeclarationType.Parameter || 
                declaration.Type == DeclarationType.Variable ||
                declaration.Type == DeclarationType.SystemVariable;

            // For example, before any table-valued hit a column passes and a variable is dropped;
            // afterwards the variable passes and the column is dropped.
            return allowTableValued ? isVariable : !isVariable;
        }

        /// <summary>
        /// Works out the effective type of a declaration. A column prefix takes its target's type,
        /// or the synonym's target type when its target is a synonym. A bare synonym takes its
        /// ReferencedType, and anything else keeps its own type. A prefix with no target stays
        /// ColumnPrefix and so never counts.
        /// </summary>
        bool TableValuedGroup(IDeclaration declaration)
        {
            BitSet type = declaration.Type;

            if (declaration.Type == DeclarationType.ColumnPrefix)
            {
                ReferenceDeclaration prefix = (ReferenceDeclaration)declaration;
                if (prefix.ReferencedDeclaration != null)
                {
                    if (prefix.ReferencedDeclaration.Type == DeclarationType.Synonym)
                    {
                        // Assumes the synonym is a ReferenceDeclaration; a null target there
                        // keeps the prefix's own type.
                        type = ((ReferenceDeclaration)prefix.ReferencedDeclaration).ReferencedDeclaration?.Type ?? type;
                    }
                    else
                    {
                        type = prefix.ReferencedDeclaration.Type;
                    }
                }
            }
            else if (declaration.Type == DeclarationType.Synonym)
            {
                type = ((ReferenceDeclaration)declaration).ReferencedType;
            }

            return type == DeclarationType.TableValuedFunction;
        }

        /// <summary>
        /// The cast assumes context is a SqlInsertStatementComplexContext; the flag is set before
        /// the base copy runs.
        /// </summary>
        protected override void CopyTo(CodeContext context)
        {
            ((SqlInsertStatementComplexContext)context).allowTableValued = allowTableValued;
            base.CopyTo(context);
        }
    }
}
