/*
 * Maps each CodeContexts value to a new context object that carries declaration-type masks and
 * properties. Its constructor resolves the server types tree and the syntax schema wrapper from
 * the container and stores them in static fields of CodeContext, so every context created
 * afterwards shares them. Most cases build a plain CodeContext from masks combined with |, and the
 * rest use a dedicated subclass. Subclasses can override CreateContext and can use the two static
 * helpers to register extra masks for a context class through CodeContext.RegisterType.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.Shell;
using Devart.Shell.Common;
using System;

namespace Devart.SytaTor.ZalbeLia.Core.ContextDetection
{
    public abstract class CodeContextsFactory : ICodeContextsFactory
    {
        /// <summary>
        /// Both values go into static fields shared by all CodeContext instances, and a later
        /// factory replaces them. SetContext, TableSourceContext and the SourceTableAlias case read
        /// CodeContext.TypesTree while they are being built, so a factory has to be constructed
        /// before any of those contexts is created.
        /// </summary>
        protected CodeContextsFactory(IIocContainer container)
        {
            CodeContext.TypesTree = container.Resolve<IServerTypesTree>();
            CodeContext.SyntaxSchemaWrapper = container.Resolve<SyntaxSchemaWrapper>();
        }

        /// <summary>
        /// Registers masks for every context of the given class, not for a single instance; the
        /// keyword filter goes to CodeContextTypes and its fourth argument is left null.
        /// </summary>
        protected static void AddTypesToContext(Type contextType, BitSet types, BitSet ownerTypes, BitSet localOwnersTypes, Predicate<KeywordItem> keywordsFilter)
        {
            CodeContext.RegisterType(contextType, new CodeContextTypes(types, ownerTypes, localOwnersTypes,
                                                            null, keywordsFilter));
        }

        /// <summary>
        /// Differs from AddTypesToContext only in passing no keyword filter and a trailing false to
        /// CodeContextTypes.
        /// </summary>
        protected static void RemoveTypesFromContext(Type contextType, BitSet types, BitSet ownerTypes, BitSet localOwnersTypes)
        {
            CodeContext.RegisterType(contextType, new CodeContextTypes(types, ownerTypes, localOwnersTypes,
                                                            null, null, false));
        }

        /// <summary>
        /// Each call returns a fresh instance, so callers never share a context object. Values with
        /// no case of their own fall to the default branch and get a DefaultContext.
        /// </summary>
        public virtual ICodeContext CreateContext(CodeContexts contextType, string languageName = null)
        {
            switch (contextType)
            {
                //static
                case CodeContexts.CollationContext: return new CollationContext(contextType);
                case CodeContexts.DatabaseContext: return new CodeContext(contextType, DeclarationType.Database);
                case CodeContexts.TableContext: return new TableContext(contextType);
                // Function, event and procedure contexts OR Database into their single mask next
                // to the object type.
                case CodeContexts.FunctionContext: return new CodeContext(contextType, DeclarationType.Function | DeclarationType.Database);
                case CodeContexts.EventContext: return new CodeContext(contextType, DeclarationType.Event | DeclarationType.Database);
                case CodeContexts.ProcedureContext: return new CodeContext(contextType, DeclarationType.Procedure | DeclarationType.Database);
                case CodeContexts.TriggerOwnerContext: return new TriggerOwnerContext(contextType);
                case CodeContexts.TriggerContext: return new CodeContext(contextType, DeclarationType.Trigger | DeclarationType.DdlTrigger | DeclarationType.Database);
                // Unlike TriggerContext, Database is passed as a separate second mask here rather
                // than ORed into the first.
                case CodeContexts.DdlTriggerOwnerContext: return new CodeContext(contextType, DeclarationType.Trigger | DeclarationType.DdlTrigger, DeclarationType.Database);

                case CodeContexts.VariableContext: return new CodeContext(contextType, DeclarationType.Variable | DeclarationType.Parameter);
                case CodeContexts.SystemVariableContext: return new CodeContext(contextType, DeclarationType.Variable | DeclarationType.SystemVariable | DeclarationType.Parameter);
                case CodeContexts.CursorContext: return new CodeContext(contextType, DeclarationType.CursorTypes);
                case CodeContexts.IndexContext: return new CodeContext(contextType, DeclarationType.Index | DeclarationType.Database);
                // SetProperty is chained on the new context, so AnalyzeReference is already false
                // when it is returned. The mask shape is ForeignKey, then Table|Database, then
                // Table, the same shape IndexColumn uses.
                case CodeContexts.ForeignKeyContext: return new CodeContext(contextType, DeclarationType.ForeignKey, DeclarationType.Table | DeclarationType.Database, DeclarationType.Table).SetProperty("AnalyzeReference", false);
                // dynamic
                case CodeContexts.ConstantExpresion: return new ConstantExpressionContext(contextType);
                case CodeContexts.BuiltInFunction: return new BuiltInFunctionContext(contextType);
                case CodeContexts.TableReference: return new TableSourceContext(contextType);
                case CodeContexts.CommonTableReference: return new CommonTableSourceContext(contextType);
                // Builds the same context as CommonTableReference and then sets
                // AllowAliasGenerating to false. The order matters: TableSourceContext's
                // constructor sets it to true, so this call has to come after construction.
                case CodeContexts.CommonTableReferenceWithout: var tsc = new CommonTableSourceContext(contextType);
                    tsc.SetProperty("AllowAliasGenerating", false);
                    return tsc;

                /// dynamic DML
                case CodeContexts.InsertDmlTarget: return new InsertDmlTargetContext(contextType);
                case CodeContexts.DeleteDmlTarget: return new DmlTargetContext(contextType);
                case CodeContexts.UpdateColumn: return new DmlColumnContext(contextType, false);
                /// end

                case CodeContexts.QueryExpression: return new ExpressionContext(contextType);
                // ParameterDefaultValue falls through, so both values produce a
                // DefaultValueContext.
                case CodeContexts.ParameterDefaultValue:
                case CodeContexts.DefaultValue: return new DefaultValueContext(contextType);

                case CodeContexts.TableColumn: return new TableColumnContext(contextType);
                case CodeContexts.TableColumnExpression: return new TableColumnExpressionContext(contextType);

                case CodeContexts.IndexColumn: return new CodeContext(contextType, DeclarationType.Index, DeclarationType.Table | DeclarationType.Database, DeclarationType.Table);
                case CodeContexts.CreateTableColumn: return new CreateColumnContext(contextType);

                /// dynamic SET context
                case CodeContexts.SetValueContext: return new SetValueContext(contextType);
                case CodeContexts.SetVariableContext: return new SetVariableContext(contextType);
                /// end

                case CodeContexts.SetContext: return new SetContext(contextType);
                case CodeContexts.SelectList: return new SelectListContext(contextType);
                case CodeContexts.SelectColumn: return new SelectColumnContext(contextType);

                /// dynamic DML SELECT LIST
                case CodeContexts.SelectListExpression: return new SelectListExpressionContext(contextType);
                case CodeContexts.DmlSelectList: return new DmlSelectListContext(contextType);
                /// end

                case CodeContexts.InsertSelectList: return new DefaultContext();

                /// dynamic ORDER BY / GROUP BY
                case CodeContexts.GroupBy: return new GroupByContext(contextType);
                case CodeContexts.OrderBy: return new OrderByContext(contextType);
                case CodeContexts.OrderByWindow: return new OrderByWindowContext(contextType);
                /// end
                case CodeContexts.HavingClause: return new HavingContext(contextType);
                case CodeContexts.JoinConditionClause: return new JoinConditionContext(contextType);

                case CodeContexts.DataType: return new DataTypeContext(contextType);
                case CodeContexts.SystemDataType: return new SystemDataTypeContext(contextType);

                case CodeContexts.ObjectOwner: return new ObjectOwnerContext(contextType, DeclarationType.Database);
                case CodeContexts.FromTable: return new ForeignTableContext(contextType);
                case CodeContexts.TableAddForeignKeyContext: return new AlterTableConstraintContext(contextType);
                case CodeContexts.ArticleColumnsContext: return new CodeContext(contextType, DeclarationType.Table | DeclarationType.View | DeclarationType.Database);
                case CodeContexts.PrincipalContext: return new PrincipalContext(contextType);
                case CodeContexts.SynonymCodeContext: return new SynonymCodeContext(contextType);

                case CodeContexts.TransactionName: return new CodeContext(contextType, DeclarationType.Transaction | DeclarationType.Variable);

                case CodeContexts.DdlTriggerEventContext: return new CodeContext(contextType, DeclarationType.Variable);
                case CodeContexts.DmlAliasContext: return new DmlAliasContext(contextType);

                case CodeContexts.GotoStatementLabel: return new CodeContext(contextType, DeclarationType.Label);

                case CodeContexts.TablespaceContext: return new CodeContext(contextType, DeclarationType.Tablespace);
                case CodeContexts.ViewContext: return new CodeContext(contextType, DeclarationType.View | DeclarationType.Database);

                case CodeContexts.SourceTableAlias:
                    // sourceMask is the tree's table-source types plus Alias. The first mask adds
                    // Database and Schema to it, the second is null, and sourceMask itself is
                    // passed again as the last mask.
                    var sourceMask = CodeContext.TypesTree.TableSourceTypes | DeclarationType.Alias;
                    return new CodeContext(contextType, sourceMask | DeclarationType.Database | DeclarationType.Schema, null, sourceMask);

                case CodeContexts.NamedWindowContext: return new NamedWindowContext(contextType);
                // Window names are offered with Server as the second mask.
                case CodeContexts.WindowDefinitionContext: return new CodeContext(contextType, DeclarationType.Window, DeclarationType.Server);
                case CodeContexts.UpdateOfForeignTableContext: return new CodeContext(contextType, DeclarationType.DmlTarget | DeclarationType.Database | DeclarationType.Schema);
                default: return new DefaultContext();
            }
        }
    }
}
