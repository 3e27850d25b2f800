/*
 * Defines code-completion contexts for places in SQL such as new columns, defaults, DML targets,
 * expressions and clauses. Each class is a CodeContext subclass whose constructor chooses the
 * declaration types that may be suggested, their owner types and local-owner types, and sets named
 * flags with SetProperty. Many override DeclarationFilterPredicate to reject candidates early and
 * pass the rest to the base filter, so the checks chain up the inheritance. GroupByContext also
 * rewrites select-list alias members and, in Process, links aliases to the clause columns they
 * name. Classes with extra fields override CopyTo so that copies keep that state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Interfaces;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Contexts
{
	public class CreateColumnContext : CodeContext
	{
		/// <summary>
		/// Candidate types for a new column. Together with OwnerTypes and the table-source types,
		/// they are passed to AddType.
		/// </summary>
		private static readonly BitSet ColumnTypes = DeclarationType.Column | DeclarationType.Table | DeclarationType.Function | DeclarationType.BuiltInFunction;
		/// <summary>
		/// Variables and parameters are listed as owners, but DeclarationFilterPredicate keeps them
		/// only when they are table sources.
		/// </summary>
		private static readonly BitSet OwnerTypes = DeclarationType.Database | DeclarationType.Variable | DeclarationType.Parameter;

		public CreateColumnContext(CodeContexts id) : base(id)
		{
			AddType(ColumnTypes, OwnerTypes, TypesTree.TableSourceTypes, new Predicate<KeywordItem>(ExcludeFunction));
			// Parameters suggestions are allowed in create column context
			SetProperty("ParameterInfoAllowed", true);
		}

		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISearchStrategyParameters parameters)
		{
			// For variables and parameters the base filter is skipped entirely; they pass only if
			// they denote a table source, such as a table variable.
			if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
				return TypesTree.IsTableSource(declaration);

			return base.DeclarationFilterPredicate(declaration, parameters);
		}

		/// <summary>
		/// The delegate built in the constructor is bound to this virtual method, so an override in
		/// a subclass decides which function keywords are excluded.
		/// </summary>
		protected virtual bool ExcludeFunction(KeywordItem keyword)
		{
			return KeywordFilter.ExcludeFunction.Invoke(keyword);
		}
	}

	public class CreateOrReplaceContext : CodeContext
	{
		/// <summary>
		/// Schema and database are the owner types; the caller supplies the object types to
		/// suggest.
		/// </summary>
		public CreateOrReplaceContext(CodeContexts id, BitSet types) :
			base(id, DeclarationType.Schema, DeclarationType.Database)
		{
			AddType(types);
			SetProperty("AllowedSmartTag", SmartTag.SmartObjectName);
			SetProperty("AutoParenthesesSuppressed", true);
			SetProperty("DeclarationExpected", true);
		}
	}

	public class DataTypeContext : SystemDataTypeContext
	{
		public DataTypeContext(CodeContexts id)
			: base(id)
		{
			AddType(DeclarationType.UserDataTypes | DeclarationType.Database | DeclarationType.Schema);
		}
	}

	/// <summary>
	/// Several of these attributes may sit on one class, and TypeId keeps instances with different
	/// filters apart.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class DeclarationTypesAttribute : Attribute
	{
		public DeclarationTypesAttribute(CodeContextTypes types)
		{
			Types = types;
		}

		internal CodeContextTypes Types { get; private set; }

		/// <summary>
		/// Packs the four filters into one BitSet, 64 bits apart: types at bit 0, owner types at
		/// 64, local owners at 128 and the mask at 256. A null filter adds no bits, so it gives the
		/// same key as an empty one.
		/// </summary>
		public override object TypeId
		{
			get
			{
				BitSet bitSet = new BitSet();
				if (Types.TypesFilter != null) bitSet |= (Types.TypesFilter);
				if (Types.OwnerTypesFilter != null) bitSet |= (Types.OwnerTypesFilter << 64);
				if (Types.LocalOwnersFilter != null) bitSet |= (Types.LocalOwnersFilter << 128);
				if (Types.LocalOwnersMask != null) bitSet |= (Types.LocalOwnersMask << 256);
				return bitSet;
			}
		}
	}

	public class DefaultConstraintContext : CodeContext
	{
		public DefaultConstraintContext(CodeContexts id)
			: base(id, DeclarationType.BuiltInFunction | DeclarationType.SystemVariable, KeywordFilter.ExcludeFunction)
		{
			// Parameters suggestions are allowed default constant expression
			SetProperty("ParameterInfoAllowed", true);
		}
	}

	public class DefaultContext : CodeContext
	{
		/// <summary>
		/// Starts with an empty type set and no filters; types are added only later, in
		/// SetKeywords, depending on the keyword list.
		/// </summary>
		public DefaultContext()
			: base(CodeContexts.Default, (BitSet)0UL, null, null)
		{
		}

		protected override void SetKeywords(IKeywordList keywords)
		{
			// Built-in functions are offered only when more than 20 are expected, and system data
			// types only when more than 16 are. With exactly 20 expected functions, no function
			// declarations are added.
			if (keywords.ExpectedFunctionsNumber > 20)
				AddType(DeclarationType.BuiltInFunction, new Predicate<KeywordItem>(ExcludeFunction));
			if (keywords.ExpectedDataTypesNumber > 16)
				AddType(DeclarationType.SystemDataTypes, KeywordFilter.ExcludeDataType);
			base.SetKeywords(keywords);
			// Runs after the base has processed the keywords; it marks the position as expecting a
			// declaration name.
			if (keywords.IsIdentifierExpected)
				SetProperty("DeclarationExpected", true);
		}

		protected virtual bool ExcludeFunction(KeywordItem keyword)
		{
			return KeywordFilter.ExcludeFunction.Invoke(keyword);
		}
	}

	public class DefaultValueContext : ExpressionContext
	{
		public DefaultValueContext(CodeContexts id) : base(id)
		{
		}
	}

	public class DmlAliasContext : CodeContext
	{
		public DmlAliasContext(CodeContexts id)
			: base(id, DeclarationType.Alias, null, TypesTree.TableSourceTypes)
		{
			SetProperty("AnalyzeReference", false);
		}
	}

	public class DmlColumnContext : CodeContext
	{
		private static readonly BitSet TargetTypes = DeclarationType.Column | DeclarationType.Variable | DeclarationType.Parameter |
												   DeclarationType.Table | DeclarationType.View | DeclarationType.TableValuedFunction |
												   DeclarationType.Synonym | DeclarationType.Database;

		/// <summary>
		/// Copied by CopyTo, so clones keep the same system-column behaviour.
		/// </summary>
		private bool excludeSystemColumns;

		public DmlColumnContext(CodeContexts id, bool excludeSystemColumns = false) : base(id, TargetTypes, null, TypesTree.TableSourceTypes)
		{
			this.excludeSystemColumns = excludeSystemColumns;
			SetProperty("ValidateTableVariable", true);
			SetProperty("AllowCheckColumns", true);
			SetProperty("IsInsertStatement", true);		
			SetProperty("CorrelatedLocalOwners", true);
		}

		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISearchStrategyParameters parameters)
		{
			// A candidate must first pass the shared column filter. Because && binds tighter than
			// ||, anything other than a variable or parameter goes on to the base filter, while a
			// variable or parameter does so only if it is a table source.
			if (ColumnContext.FilterColumns(declaration, parameters.SyntaxContext))
			{
				if (declaration.Type != DeclarationType.Variable && declaration.Type != DeclarationType.Parameter || TypesTree.IsTableSource(declaration))
				{
					return base.DeclarationFilterPredicate(declaration, parameters);
				}
			}
			return false;
		}

		public override bool MembersFilterPredicate(IDeclaration declaration, ISearchStrategyParameters parameters)
		{
			// Applies to the members of an owner: when the flag is set, system columns are hidden;
			// otherwise every member passes.
			if (excludeSystemColumns)
				return !declaration.IsSystemColumn();

			return true;
		}

		/// <summary>
		/// The cast assumes the target is a DmlColumnContext, which holds when copying into a clone
		/// of the same type.
		/// </summary>
		protected override void CopyTo(CodeContext context)
		{
			((DmlColumnContext)context).excludeSystemColumns = excludeSystemColumns;
			base.CopyTo(context);
		}
	}

	public class DmlSelectListContext : SelectListContext
	{
		public DmlSelectListContext(CodeContexts id) : base(id)
		{
			AddType(DeclarationType.DmlAlias | DeclarationType.ColumnPrefix, null, null);
		}
	}

	public class DmlTargetContext : CodeContext
	{
		/// <summary>
		/// A null types argument leaves only the default DML target types.
		/// </summary>
		public DmlTargetContext(CodeContexts id, BitSet types = null) :
			base(id, DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Table | DeclarationType.View |
			DeclarationType.Synonym | DeclarationType.Database)
		{
			if (types != null)
				AddType(types);
			SetProperty("IsColumnsOwner", true);
		}

		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISearchStrategyParameters parameters)
		{
			if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
				return TypesTree.IsTableSource(declaration);

			return base.DeclarationFilterPredicate(declaration, parameters);
		}
	}

	public class ExpandRoutineContext : CodeContext
	{
		public ExpandRoutineContext() : base(CodeContexts.Default,
			DeclarationType.Procedure | DeclarationType.Function | DeclarationType.MappedStoredRoutine,
			DeclarationType.Schema | DeclarationType.Database)
		{
		}
	}

	public class ConstantExpressionContext : CodeContext
	{
		public ConstantExpressionContext(CodeContexts id)
			: base(id)
		{
			AddType(DeclarationType.Variable | DeclarationType.Constant | DeclarationType.Parameter | DeclarationType.Function | DeclarationType.BuiltInFunction,
				new Predicate<KeywordItem>(ExcludeFunction));
			SetProperty("ParameterInfoAllowed", true);
		}

		protected virtual bool ExcludeFunction(KeywordItem keyword)
		{
			return KeywordFilter.ExcludeFunction.Invoke(keyword);
		}

		/// <summary>
		/// Read from the property bag; HavingContext, OrderByContext, OrderByWindowContext and
		/// SelectListExpressionContext set it with SetProperty.
		/// </summary>
		protected bool AllowAggregateFunction
		{
			get { return Properties.GetFlag("AllowAggregateFunction"); }
		}

		/// <summary>
		/// The checks run in order: the variable rule, then the aggregate rule, then the base
		/// filter. A failure at any step rejects the candidate.
		/// </summary>
		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISearchStrategyParameters parameters)
		{
			if (!IsVariableAllowed(declaration))
				return false;

			if (!AllowAggregateFunction)
			{
				var functionDeclaration = declaration as FunctionDeclaration;
				// The category is compared case-insensitively, so "aggregate" is rejected just
				// like "Aggregate".
				if ((functionDeclaration != null) && string.Compare(functionDeclaration.Category, "Aggregate", true) == 0)
					return false;
			}

			return base.DeclarationFilterPredicate(declaration, parameters);
		}

		/// <summary>
		/// A table-like variable or parameter is kept only if the context's TypeFilter also
		/// includes some table-source type other than variables, parameters and synonyms. Scalar
		/// variables and non-variable declarations always pass.
		/// </summary>
		protected virtual bool IsVariableAllowed(IDeclaration declaration)
		{
			BitSet exceptBits = DeclarationType.Variable | DeclarationType.Parameter;
			var typesFilter = TypesTree.TableSourceTypes &
							  ~(exceptBits | DeclarationType.Synonym);
			return ((declaration.Type & exceptBits) == (BitSet)0UL ||
					((this.TypeFilter & typesFilter) != (BitSet)0UL) || !TypesTree.IsTableSource(declaration));
		}
	}

	public class ExpressionContext : ConstantExpressionContext
	{
		/// <summary>
		/// Defaults to false; CopyTo carries it into clones.
		/// </summary>
		private bool isDataTypesAllowed;

		public ExpressionContext(CodeContexts id)
			: base(id)
		{
			AddType(DeclarationType.Synonym | DeclarationType.Database);
		}

		public bool IsDataTypesAllowed
		{
			get { return isDataTypesAllowed; }
			set { isDataTypesAllowed = value; }
		}

		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISearchStrategyParameters parameters)
		{
			// When data types are not allowed, a system or CLR data type passes only if it is
			// composite and its properties report HasStaticMembers as true. A non-composite data
			// type falls through to the base filter.
			if (!IsDataTypesAllowed && (declaration.Type == DeclarationType.SystemDataType || declaration.Type == DeclarationType.ClrDataType))
			{
				var compositeDeclaration = declaration as CompositeDeclaration;
				if (compositeDeclaration != null)
				{
					var properties = ((Declaration)compositeDeclaration).Properties;
					return properties != null && properties.IsPropertySupported("HasStaticMembers") && properties.GetProperty<bool>("HasStaticMembers");
				}
			}
			return base.DeclarationFilterPredicate(declaration, parameters);
		}

		/// <summary>
		/// The base state is copied first, then this class's own flag.
		/// </summary>
		protected override void CopyTo(CodeContext context)
		{
			base.CopyTo(context);
			((ExpressionContext)context).IsDataTypesAllowed = IsDataTypesAllowed;
		}
	}

	public class ForeignTableContext : CodeContext
	{
		public ForeignTableContext(CodeContexts id) : base(id, DeclarationType.Table, DeclarationType.Database)
		{
		}
	}

	public class GroupByContext : SelectColumnContext
	{
		// Keywords of functions that are not excluded from the clause
		private int[] allowedKeywords;		

		/// <summary>
		/// additionalType is optional. Select-list aliases are added both as candidates and as
		/// their own local-owner filter.
		/// </summary>
		public GroupByContext(CodeContexts id, BitSet additionalType = null) : base(id)
		{
			if (additionalType != null)
				AddType(additionalType);
			AddType(DeclarationType.SelectListAlias, null, DeclarationType.SelectListAlias);
			SetProperty("AllowCheckColumns", true);
			SetProperty("AllowLocalOwnersOnly", true);
		}

		public int[] AllowedKeywords
		{
			get { return allowedKeywords; }
			set { allowedKeywords = value; }
		}

		/// <summary>
		/// A function is excluded only if the base would exclude it and its token is not in
		/// AllowedKeywords. A null array means there are no exceptions.
		/// </summary>
		protected override bool ExcludeFunction(KeywordItem keyword)
		{
			return base.ExcludeFunction(keyword) && (AllowedKeywords == null || Array.IndexOf(AllowedKeywords, keyword.Token) < 0);
		}

		/// <summary>
		/// Expects the first item to be the group of select-list aliases with children. It then
		/// walks the following items while they are clause members and links their columns to
		/// aliases. It stops when every alias has been matched, when the items run out or when a
		/// non-member appears. The result is carried only through the LinkedItem links.
		/// </summary>
		public override void Process(IEnumerable<IMemberListItem> items)
		{
			var enumerator = items.GetEnumerator();

			if (enumerator.MoveNext() && enumerator.Current.Children != null)
			{
				var current = enumerator.Current.Item as IDeclarationCompletionItem;
				if (current != null && current.Declaration.Type == DeclarationType.SelectListAlias)
				{
					var list = CreateAliasesMemberList(enumerator.Current);

					// The name converter is resolved from the container of the alias declaration's
					// provider and is used for unquoted name comparisons.
					var conv = Shell.IocContainerExtentions.Resolve<ISchemaObjectNameConverter>(ServiceManager.GetContainer(current.Declaration.Location.ProviderId));
					while (list.Count > 0 && enumerator.MoveNext() && IsClauseMember(enumerator.Current))
					{
						RemoveAliased(list, enumerator.Current, conv);
					}
				}
			}
		}

		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISearchStrategyParameters parameters)
		{
			// A composite select-list alias is judged by its column members, through
			// FilterAliasAggregated, instead of by the base filter.
			if (declaration.Type == DeclarationType.SelectListAlias && declaration is ICompositeDeclaration compositeDeclaration)
				return FilterAliasAggregated(compositeDeclaration, parameters);

			return base.DeclarationFilterPredicate(declaration, parameters);
		}

		/// <summary>
		/// Keeps only the columns that do not use aggregate functions, wrapping them where needed,
		/// and mutates the alias's members. For example, with 3 columns where one uses SUM, 2
		/// remain, the members are replaced and the result is true. If all 3 are aggregates, the
		/// members are cleared and the alias is rejected.
		/// </summary>
		private bool FilterAliasAggregated(ICompositeDeclaration declaration, ISearchStrategyParameters parameters)
		{
			var newMembersList = new List<IDeclaration>();
			var resolver = Shell.IocContainerExtentions.Resolve<IDeclarationResolver>(ServiceManager.GetContainer(declaration.Location.ProviderId), parameters.Environment);
			var filteredColumns = declaration.Members.GetMembersOfType(DeclarationType.Column);
			var changed = false;
			for (var i = 0; i < filteredColumns.Count; i++)
			{
				var member = filteredColumns[i];
				if (!IsAggregate(member, resolver, parameters.DefaultOwners))
				{
					// for alias that reference to the not aggregate column candidate must be wrapped
					var wrapped = this.WrapDeclaration(member);
					changed |= !ReferenceEquals(member, wrapped);
					newMembersList.Add(wrapped);
				}
			}

			// Members are rewritten only if something was dropped or wrapped, which leaves an
			// unchanged list untouched.
			if (filteredColumns.Count > newMembersList.Count || changed)
			{
				declaration.Members.Clear();
				if (newMembersList.Count > 0)
					declaration.Members.Add(DeclarationType.Column, newMembersList);
			}

			return !declaration.Members.IsEmpty;
		}

		/// <summary>
		/// Wraps a column-alias reference in ColumnAliasDecorator. An existing decorator is
		/// returned as is, so repeated calls do not nest wrappers.
		/// </summary>
		protected virtual IDeclaration WrapDeclaration(IDeclaration declaration)
		{
			if (declaration.Type == DeclarationType.ColumnAlias && declaration is ReferenceDeclaration reference &&
				!(declaration is ColumnAliasDecorator))
			{
				return new ColumnAliasDecorator(reference);
			}

			return declaration;
		}

		/// <summary>
		/// A declaration counts as aggregate if any of its FunctionReferences resolves to a
		/// function whose category is Aggregate. References that fail to resolve are ignored, and a
		/// missing property, or one that is not a ReferenceDeclaration array, gives false.
		/// </summary>
		private static bool IsAggregate(IDeclaration declaration, IDeclarationResolver resolver, IDefaultNameMap defaultOwners)
		{
			var functionReferences = declaration.GetProperty<IEnumerable>("FunctionReferences") as ReferenceDeclaration[];
			return functionReferences != null && functionReferences.Where(reference => {

				if (resolver.Resolve(reference, defaultOwners))
				{
					var functionDeclaration = reference.ReferencedDeclaration as FunctionDeclaration;
					if (functionDeclaration != null)
						return string.Equals(functionDeclaration.Category, "Aggregate", StringComparison.OrdinalIgnoreCase);
				}

				return false;
			}).Any();
		}

		/// <summary>
		/// Children without a completion declaration, or without reference names, are skipped, so
		/// they can never be linked.
		/// </summary>
		private List<ValueTuple<IMemberListItem, string[]>> CreateAliasesMemberList(IMemberListItem aliases)
		{
			var list = new List<ValueTuple<IMemberListItem, string[]>>();
			foreach (var alias in aliases.Children)
			{
				var current = alias.Item as IDeclarationCompletionItem;
				if (current != null)
				{
					var reference = current.Declaration as IDeclarationReference;
					if (reference != null && reference.ReferenceNames != null)
						list.Add(new ValueTuple<IMemberListItem, string[]>(alias, reference.ReferenceNames));
				}
			}
			return list;
		}

		private bool IsClauseMember(IMemberListItem item)
		{
			var current = item.Item as IDeclarationCompletionItem;
			// A clause member is an item whose declaration type is among this context's
			// local-owner types.
			return current != null && LocalOwnersFilter.Contains(current.Declaration.Type);
		}

		/// <summary>
		/// Matches a child by name: the last part of the reference names must equal the child's
		/// name, and for multi-part names the part before it must equal the child's parent name.
		/// For example, the names ["t","id"] match a column id under t. Each alias is linked both
		/// ways at most once, then removed.
		/// </summary>
		private void RemoveAliased(List<ValueTuple<IMemberListItem, string[]>> aliases, IMemberListItem item, ISchemaObjectNameConverter converter)
		{
			if (item.Children == null)
				return;
			foreach (IMemberListItem child in item.Children)
			{
				var current = child.Item as IDeclarationCompletionItem;
				if (current != null)
				{
					var index = aliases.FindIndex(alias =>
					{
						return converter.CompareUnquoted(current.Declaration.Name, alias.Item2.Last()) == 0 && (alias.Item2.Length == 1 || converter.CompareUnquoted(alias.Item2[alias.Item2.Length - 2], current.Declaration.Parent.Name) == 0);
					});
					if (index >= 0)
					{
						var tuple = aliases[index];
						var value = tuple.Item1;
						child.LinkedItem = value;
						value.LinkedItem = child;
						aliases.RemoveAt(index);
						if (aliases.Count == 0)
							return;
					}
				}
			}
		}
	}

	public class HavingContext : SelectColumnContext
	{
		public HavingContext(CodeContexts id)
			: base(id)
		{
			SetProperty("AllowAggregateFunction", true);
		}
	}

	public class InsertDmlTargetContext : DmlTargetContext
	{
		public InsertDmlTargetContext(CodeContexts id, BitSet types = null)
			: base(id, types)
		{
			SetProperty("AllowCheckGroupedColumnsOnly", true);
			SetProperty("IsInsertStatement", true);
			SetProperty("AllowedSmartTag", SmartTag.SmartNameAlias);
		}

	}



	public class JoinConditionContext : SelectColumnContext
	{
		public JoinConditionContext(CodeContexts id)
			: base(id)
		{
			AddType(DeclarationType.JoinCondition);
		}

		public override object Clone()
		{
			var copy = new JoinConditionContext(Id);
			CopyTo(copy);
			return copy;
		}
	}

	public class OrderByWindowContext : GroupByContext
	{
		public OrderByWindowContext(CodeContexts id, BitSet additionalType = null) : base(id, additionalType)
		{
			SetProperty("AllowAggregateFunction", true);
		}
	}

	public class SchemaForeignTableContext : ForeignTableContext
	{
		public SchemaForeignTableContext(CodeContexts id) : base(id)
		{
			AddType(DeclarationType.Schema);
		}
	}

	public class StringValueContext : CodeContext
	{
		/// <summary>
		/// The predicate on the declaration name replaces the base filter entirely.
		/// </summary>
		private readonly Func<string, bool> valuePredicate;

		public StringValueContext(CodeContexts contextType, Func<string,bool> predicate)
			: base(contextType, DeclarationType.PropertyValue)
		{
			valuePredicate = predicate;
		}

		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISearchStrategyParameters parameters)
		{
			return valuePredicate(declaration.Name);
		}
	}
}

namespace Devart.SytaTor.ZalbeLia.Core.Contexts
{
	internal class SourceColumnContext : CodeContext
	{
		/// <summary>
		/// Offers columns owned by table sources or databases, with table sources also as local
		/// owners.
		/// </summary>
		public SourceColumnContext(CodeContexts id) : base(id, DeclarationType.Column, TypesTree.TableSourceTypes | DeclarationType.Database, TypesTree.TableSourceTypes)
		{
		}
	}
}
