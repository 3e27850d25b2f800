/*
 * Finds the declaration a quick-info prompt points at. For an asterisk prompt, it gathers
 * table-source columns once and wraps copies of them in one multi-column composite. For other
 * prompts, it first tries a script-local declaration whose text span holds the cursor, then falls
 * back to the base tree search. Tree matches become a root-to-match chain, which
 * MatchSearchCriteria aligns with the prompt's name parts from the end to pick the part under the
 * cursor. ProcessMatch and the two stack handlers share stackTopDeclaration and stackDeclarations
 * to gather the members of a stacked match.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Utils;
using Wintellect.PowerCollections;
using Devart.SytaTor.ZalbeLia.Core.Search;


namespace G6
{

	internal class QuickInfoSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
	{
		private IDeclaration stackTopDeclaration;

		private List<IDeclaration> stackDeclarations;

		/// <summary>
		/// Set before the columns are fetched, so the asterisk search runs at most once per
		/// instance, even when it finds no columns.
		/// </summary>
		private bool columnsSearched;

		private TableSourceColumnsSearcher columnsSearcher;

		private IQuickInfoContext quickInfoContext;

		public QuickInfoSearchStrategy(IIocContainer container, SearchStrategyParameters parameters) : base(container, parameters)
		{
			// SearchInScopeInternal reads this context's Type on every call, so the parameters
			// must carry a quick-info syntax context.
			this.quickInfoContext = parameters.SyntaxContext as IQuickInfoContext;
			this.Resolver = container.Resolve<IDeclarationResolver>(new object[]
			{
				parameters.Environment
			});
			return;
		}

		private TableSourceColumnsSearcher ColumnsSearcher
		{
			get
			{
				// Created on first use, which only the asterisk branch reaches.
				if (this.columnsSearcher == null)
				{
					this.columnsSearcher = new TableSourceColumnsSearcher(this.Container, this.Resolver, this.Parameters);
				}
				return this.columnsSearcher;
			}
		}

		public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage incompletes)
		{
			return base.SearchInScopes(scopes, incompletes);
		}

		protected override List<IDeclaration> SearchInScopeInternal(IScope scope, IIncompletesStorage incompletes)
		{
			List<IDeclaration> list = new List<IDeclaration>();
			QuickInfoPromptType type = this.quickInfoContext.Type;
			ScriptScope scriptScope = scope as ScriptScope;
			if (scriptScope != null)
			{
				// An asterisk prompt in a script scope returns the composite, or an empty list,
				// and never reaches the base search.
				if (!this.columnsSearched && type == QuickInfoPromptType.Asterisk)
				{
					this.columnsSearched = true;
					List<IDeclaration> columns = this.ColumnsSearcher.GetColumns(scope, incompletes);
					if (columns != null && columns.Count > 0)
					{
						CompositeDeclaration compositeDeclaration = new CompositeDeclaration(ZalbeLiaSR.AsteriskDeclarationCaption, DeclarationType.MultiColumn, -1, scope.Location);
						foreach (IDeclaration declaration in columns)
						{
							compositeDeclaration.Members.Add(declaration.Clone() as IDeclaration);
						}
						list.Add(compositeDeclaration);
						return list;
					}
					return list;
				}
				else if (type != QuickInfoPromptType.Asterisk)
				{
					// A local declaration under the cursor is returned alone and skips the base
					// search.
					IDeclaration found = this.FindDeclarationAtPosition(scriptScope.GetAllDeclarations(), incompletes);
					if (found != null)
					{
						return new List<IDeclaration>
						{
							found
						};
					}
				}
			}
			// Non-asterisk prompts without a local hit fall through to the base tree search. An
			// asterisk prompt outside the first script pass yields an empty list.
			if (type != QuickInfoPromptType.Asterisk)
			{
				return base.SearchInScopeInternal(scope, incompletes);
			}
			return list;
		}

		/// <summary>
		/// Local means: it has properties, is not a built-in reference, carries a text span, and
		/// its script moniker equals the moniker of the initial script scope.
		/// </summary>
		private bool IsLocalScriptDeclaration(IDeclaration declaration)
		{
			IDeclarationProperties properties = declaration.Properties;
			return properties != null && !properties.IsPropertySupported("BuiltInReference") && properties.IsPropertySupported("TextSpan") && properties.IsPropertySupported("ScriptMoniker") && properties.GetProperty<string>("ScriptMoniker") == this.initialScriptScope.Location.Moniker;
		}

		/// <summary>
		/// Depth-first over the list, returning the first local declaration whose span holds the
		/// cursor, after resolving it. Members of a composite are searched only when the code
		/// context sets the DeclarationExpected flag. Members of non-local declarations are never
		/// searched.
		/// </summary>
		private IDeclaration FindDeclarationAtPosition(IList<IDeclaration> declarations, IIncompletesStorage incompletes)
		{
			IDeclaration declaration = null;
			if (declarations != null && declarations.Count > 0)
			{
				foreach (IDeclaration declaration2 in declarations)
				{
					if (this.IsLocalScriptDeclaration(declaration2))
					{
						// A Contains result of 0 is taken as the cursor lying inside the span.
						if (declaration2.Properties.GetProperty<TextSpan>("TextSpan").Contains(((ISyntaxContext)this.quickInfoContext).Position) == 0)
						{
							this.Resolver.Resolve(declaration2, this.Parameters.DefaultOwners, false, incompletes);
							declaration = declaration2;
							break;
						}
						ICompositeDeclaration compositeDeclaration = declaration2 as ICompositeDeclaration;
						if (compositeDeclaration != null && ZalbeLiaExtensionUtils.GetFlag(this.Parameters.CodeContext, "DeclarationExpected"))
						{
							declaration = this.FindDeclarationAtPosition(compositeDeclaration.Members.GetAllMembers(), incompletes);
							if (declaration != null)
							{
								break;
							}
						}
					}
				}
			}
			return declaration;
		}

		protected override void ProcessMatch(List<IDeclaration> result, TreeBasedDeclarationSearchStrategy.DeclarationMatch match, IIncompletesStorage incompletes)
		{
			// Only the first contributing match counts: once result has an item, later matches are
			// ignored, as are matches on a ScriptVirtualOwner.
			if (result.Count > 0 || match.Declaration is ScriptVirtualOwner)
			{
				return;
			}
			this.stackTopDeclaration = null;
			// Stack tracking restarts for each match. A fresh list begins only for nodes with a
			// stack defined; CurrentStackDeclarationHandler fills it and
			// TopStackDeclarationHandler appends it after the chain.
			if (match.Node.StackDefined)
			{
				this.stackTopDeclaration = match.Declaration;
				this.stackDeclarations = new List<IDeclaration>();
			}
			base.ProcessMatch(result, match, incompletes);
		}

		protected override void MatchedDeclarationHandler(List<IDeclaration> result, TreeBasedDeclarationSearchStrategy.DeclarationMatch match, IIncompletesStorage incompletes)
		{
			IDeclaration declaration = this.GetSearchedDeclaration(this.BuildDeclarationChain(match.Declaration));
			if (declaration != null)
			{
				// For schema-level objects, the target of a reference is used when the reference
				// is not Incomplete and has a target; otherwise the declaration itself is used.
				// Its members are queued for loading if still needed.
				if ((declaration.Type & DeclarationType.SchemaLevelObjects) != DeclarationType.None)
				{
					IDeclarationReference declarationReference = declaration as IDeclarationReference;
					ICompositeDeclaration compositeDeclaration;
					if (declarationReference != null && declarationReference.State != ReferenceState.Incomplete && declarationReference.ReferencedDeclaration != null)
					{
						compositeDeclaration = (declarationReference.ReferencedDeclaration as ICompositeDeclaration);
					}
					else
					{
						compositeDeclaration = (declaration as ICompositeDeclaration);
					}
					if (compositeDeclaration != null && compositeDeclaration.Members.NeedLoadMembers)
					{
						incompletes.AddUpdateInfo(ZalbeLiaUtils.GetUpdateInfo(compositeDeclaration, DeclarationUpdateReason.Reference, compositeDeclaration.Members.LoadUpMask));
					}
				}
				result.Add(declaration);
			}
		}

		protected override void CurrentStackDeclarationHandler(IDeclaration declaration)
		{
			if (this.stackTopDeclaration != null)
			{
				this.stackDeclarations.Add(declaration);
			}
		}

		protected override void TopStackDeclarationHandler(List<IDeclaration> result, IDeclaration declaration, IList<IDeclaration> stack)
		{
			List<IDeclaration> list = this.BuildDeclarationChain(this.stackTopDeclaration);
			list.AddRange(this.stackDeclarations);
			if (this.GetSearchedDeclaration(list) != null)
			{
				result.Add(this.GetSearchedDeclaration(list));
			}
		}

		/// <summary>
		/// Walks from the declaration up through Parent, prepending real declarations. An unreal
		/// ancestor is replaced by searchStack[list.Count-1] only when the list is non-empty and
		/// the stack has that element; otherwise it is dropped. Example: column c, unreal parent u,
		/// real schema s give [c], then [stack[0], c], then [s, stack[0], c].
		/// </summary>
		private List<IDeclaration> BuildDeclarationChain(IDeclaration declaration)
		{
			List<IDeclaration> list = new List<IDeclaration>();
			IDeclaration[] array = this.searchStack.ToArray();
			for (IDeclaration next = declaration; next != null; next = next.Parent)
			{
				if (!next.IsUnreal())
				{
					list.Insert(0, next);
				}
				else if (list.Count > 0 && array.Length > list.Count - 1)
				{
					list.Insert(0, array[list.Count - 1]);
				}
			}
			return list;
		}

		private IDeclaration GetSearchedDeclaration(List<IDeclaration> fullChain)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// Trace output only; it has no effect on the result.
			stringBuilder.AppendFormat("GetSearchedDeclaration. fullChainCount = {0} SearchCriteriaCount = {1} ActiveNamePart = {2} \r\n", fullChain.Count, ((ISyntaxContext)this.quickInfoContext).SearchCriteria.Count, this.quickInfoContext.ActiveNamePartIndex);
			stringBuilder.Append("fullChain: ");
			foreach (IDeclaration declaration in fullChain)
			{
				stringBuilder.AppendFormat("\"{0}\" ({1}) ({2}); ", declaration.Name, DeclarationType.ToDbObjectConstant(declaration.Type), declaration.GetType());
			}
			stringBuilder.Append("\r\nSearchCriteria: ");
			foreach (string text in ((ISyntaxContext)this.quickInfoContext).SearchCriteria)
			{
				stringBuilder.AppendFormat("\"{0}\"; ", text);
			}
			Tracer.WriteInfoLine(stringBuilder.ToString());
			// Copied because MatchSearchCriteria may lower it when it skips a function-call
			// operator. The matched list it indexes is aligned to the start of the criteria.
			int num = this.quickInfoContext.ActiveNamePartIndex;
			List<IDeclaration> list = this.MatchSearchCriteria(((ISyntaxContext)this.quickInfoContext).SearchCriteria, fullChain, ref num);
			if (list == null)
			{
				return null;
			}
			return list[num];
		}

		/// <summary>
		/// Compares criteria and chain from their last items backwards, with macros taking
		/// precedence over names. Names compare case-insensitively, and an empty part matches
		/// anything. Returns null on any mismatch, or when criteria outlast the chain. Example:
		/// criteria [schema, table, col] against chain [db, schema, table, col] returns [schema,
		/// table, col]; against chain [table, col] the loop ends with criteriaIndex 0 &gt; num -1,
		/// so it returns null.
		/// </summary>
		private List<IDeclaration> MatchSearchCriteria(List<string> criteria, List<IDeclaration> chain, ref int activeIndex)
		{
			List<IDeclaration> list = new List<IDeclaration>();
			int criteriaIndex = criteria.Count - 1;
			int num = chain.Count - 1;
			while (criteriaIndex >= 0 && num >= 0)
			{
				IDeclarationReference declarationReference = (this.Macroses != null) ? (Algorithms.FindFirstWhere<IDeclaration>(this.Macroses, (IDeclaration decl) => decl.Name == criteria[criteriaIndex]) as IDeclarationReference) : null;
				if (declarationReference != null)
				{
					list.Insert(0, declarationReference);
					if (!string.IsNullOrEmpty(declarationReference.ReferenceText))
					{
						// A macro whose reference text splits into three name parts consumes three
						// chain entries: two here and one at the end of the loop.
						num -= (NameConverter.Split(declarationReference.ReferenceText).Length - 1);
					}
				}
				else if (string.Compare(criteria[criteriaIndex], chain[num].Name, true) == 0 || string.IsNullOrEmpty(criteria[criteriaIndex]))
				{
					list.Insert(0, chain[num]);
				}
				else
				{
					bool matched = false;
					// For a function-call operator part, the preceding part is compared instead.
					// The active index shifts down by one when it lay beyond the skipped operator.
					if (FunctionCallOperatorToken.Equal(criteria[criteriaIndex]) && criteriaIndex > 0)
					{
						criteriaIndex--;
						if (string.Compare(criteria[criteriaIndex], chain[num].Name, true) == 0)
						{
							list.Insert(0, chain[num]);
							if (criteriaIndex < activeIndex)
							{
								activeIndex--;
							}
							matched = true;
						}
					}
					if (!matched)
					{
						return null;
					}
				}
				criteriaIndex--;
				num--;
			}
			if (criteriaIndex > num)
			{
				return null;
			}
			return list;
		}
	}
}
