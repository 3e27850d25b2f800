/*
 * Defines contexts for SET statements. SetContext offers aliases, columns, variables, parameters,
 * tables, views and databases, with the tree's table-source types as the last mask.
 * SetValueContext adds functions and parameter info, and SetVariableContext is a separate,
 * narrower set.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.Core.Contexts
{
    public class SetContext : CodeContext
    {
        private static readonly Shell.Common.BitSet TypeSet = DeclarationType.Alias | DeclarationType.Column
                                 | DeclarationType.Variable | DeclarationType.Parameter
                                 | DeclarationType.Table | DeclarationType.View
                                 | DeclarationType.Database;

        /// <summary>
        /// TypesTree is read in the base-constructor call, so a CodeContextsFactory must have set
        /// it first.
        /// </summary>
        public SetContext(CodeContexts id) : base(id, TypeSet, null, TypesTree.TableSourceTypes)
        {
        }
    }

    public class SetValueContext : SetContext
    {
        public SetValueContext(CodeContexts id)
            : base(id)
        {
            // ExcludeFunction is the keyword filter and is virtual, so subclasses can change which
            // keywords are dropped.
            AddType(DeclarationType.Function | DeclarationType.BuiltInFunction, ExcludeFunction);
            SetProperty("ParameterInfoAllowed", true);
        }

        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISearchStrategyParameters parameters)
        {
            // Variables and parameters are accepted before the base filter runs, so its rules
            // cannot reject them.
            return declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter || base.DeclarationFilterPredicate(declaration, parameters);
        }

        protected virtual bool ExcludeFunction(Features.Common.KeywordItem keyword)
        {
            return KeywordFilter.ExcludeFunction(keyword);
        }
    }

    public class SetVariableContext : CodeContext
    {
        public SetVariableContext(CodeContexts id)
            : base(id, DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Column
                       | DeclarationType.DmlAlias, null, null)
        {
        }
    }
}
