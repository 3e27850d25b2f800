/*
 * Finds the single declaration to describe in a quick-info tooltip. SearchInternal first returns a
 * macro when the criteria is one name that matches it, and otherwise lets the base traversal call
 * SearchInScopeInternal for each scope. In asterisk mode, the first script scope yields one
 * composite declaration that holds clones of the table source columns. In the other modes, a
 * declaration from the edited script whose span covers the caret is resolved and returned; if
 * there is none, the base tree search runs. Each match from that search goes to
 * MatchedDeclarationHandler, which rebuilds the owner chain and picks the part the caret is on,
 * and ProcessMatch keeps only the first result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia
{
	using System.Runtime.CompilerServices;

	internal class QuickInfoSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
	{
		/// <summary>
		/// Set on the first script scope in asterisk mode and not reset in this class, so an
		/// instance builds the asterisk entry at most once, even if GetColumns returned nothing.
		/// </summary>
		private bool findedGlobalStars;
		private TableSourceColumnsSearcher columnsSearcher;
		/// <summary>
		/// The cast yields null for other syntax contexts, and the search methods use this field
		/// without a check, so a quick-info context is a precondition.
		/// </summary>
		private IQuickInfoContext quickInfoContext;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public QuickInfoSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
			: base(container, parameters)
		{
			this.quickInfoContext = parameters.SyntaxContext as IQuickInfoContext;
			this.Resolver = container.Resolve<IDeclarationResolver>(new object[] { parameters.Environment });
		}

		private TableSourceColumnsSearcher ColumnsSearcher
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (this.columnsSearcher == null)
				{
					this.columnsSearcher = new TableSourceColumnsSearcher(Container, this.Resolver, Parameters);
				}
				return this.columnsSearcher;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader)
		{
			return this.SearchInScopes(scopes, loader);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
		{
			// The macro lookup uses an exact, case-sensitive name match. For example, criteria
			// "m1" with a macro named "m1" returns just that macro and scans no scopes.
			if (Parameters.SyntaxContext.SearchCriteria.Count == 1)
			{
				string macros = Parameters.SyntaxContext.SearchCriteria.First().Text;
				IDeclaration macrosDeclaration = (Macroses != null) ? Macroses.FirstOrDefault(decl => decl.Name == macros) : null;
				if (macrosDeclaration != null)
				{
					return new List<IDeclaration> { macrosDeclaration };
				}
			}
			return base.SearchInternal(scopes, loader);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override List<IDeclaration> SearchInScopeInternal(IScope scope, IIncompletesStorage loader)
		{
			List<IDeclaration> result = new List<IDeclaration>();
			ScriptScope scriptScope = scope as ScriptScope;
			if (scriptScope != null)
			{
				if (this.findedGlobalStars == false && quickInfoContext.Type == QuickInfoPromptType.Asterisks)
				{
					this.findedGlobalStars = true;
					CompositeDeclaration starDeclaration = null;
					IList<IDeclaration> delarations = this.ColumnsSearcher.GetColumns(scope, loader);
					if (delarations != null && delarations.Count > 0)
					{
						starDeclaration = new CompositeDeclaration(ZalbeLiaSR.AsteriskDeclarationCaption, DeclarationType.MultiColumn, -1, scope.Location);
						foreach (IDeclaration d in delarations)
						{
							starDeclaration.Members.Add((IDeclaration)d.Clone());
						}
						result.Add(starDeclaration);
					}
				}
				else if (quickInfoContext.Type != QuickInfoPromptType.Asterisks)
				{
					IDeclaration declaration = this.GetSearchedDeclaration(scriptScope.GetAllDeclarations(), loader);
					if (declaration != null)
					{
						return new List<IDeclaration> { declaration };
					}
				}
			}
			// Asterisk mode never falls back to the base search, so later scopes, and scopes that
			// are not script scopes, contribute an empty list.
			if (quickInfoContext.Type == QuickInfoPromptType.Asterisks)
			{
				return result;
			}
			return base.SearchInScopeInternal(scope, loader);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsMatchingReference(IDeclaration reference)
		{
			IDeclarationProperties properties = reference.Properties;
			// A reference qualifies only if it has properties and is not built in, has a TextSpan
			// or is a ScriptVirtualOwner, and carries a ScriptMoniker equal to the initial script
			// scope's moniker.
			if (((properties == null) || (properties.IsPropertySupported("BuiltInReference") || (!properties.IsPropertySupported("TextSpan") && !(reference is ScriptVirtualOwner)))) || !properties.IsPropertySupported("ScriptMoniker"))
			{
				return false;
			}
			return properties.GetProperty<string>("ScriptMoniker") == this.initialScriptScope.Location.Moniker;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IDeclaration GetSearchedDeclaration(IList<IDeclaration> decl, IIncompletesStorage loader)
		{
			IDeclaration retDecl = null;
			if ((decl != null) && (decl.Count > 0))
			{
				foreach (IDeclaration declRef in decl)
				{
					if (IsMatchingReference(declRef))
					{
						TextSpan textSpan = declRef.Properties.GetProperty<TextSpan>("TextSpan");
						// A zero result from Contains is treated as the caret lying inside the
						// span, and the first such declaration wins.
						if ((textSpan != null) && (textSpan.Contains(quickInfoContext.Position) == 0))
						{
							// The declaration is resolved before it is returned, and the result of
							// Resolve is ignored.
							this.Resolver.Resolve(declRef, this.Parameters.DefaultOwners, false, loader);
							retDecl = declRef;
							break;
						}
						ICompositeDeclaration compositeDecl = declRef as ICompositeDeclaration;
						// Only when the code context flags DeclarationExpected are the members of
						// a composite searched recursively, and the first hit stops the loop.
						if ((compositeDecl != null) && (ZalbeLiaExtensionUtils.GetFlag(Parameters.CodeContext, "DeclarationExpected")))
						{
							retDecl = GetSearchedDeclaration(compositeDecl.Members.GetAllMembers(), loader);
							if (retDecl != null)
							{
								break;
							}
						}
					}
				}
			}
			return retDecl;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ProcessMatch(List<IDeclaration> resultList, TreeBasedDeclarationSearchStrategy.DeclarationMatch match, IIncompletesStorage loader)
		{
			// Once a result exists, later matches are dropped, and ScriptVirtualOwner matches are
			// never processed.
			if ((resultList.Count > 0) || (match.Declaration is ScriptVirtualOwner))
			{
				return;
			}
			base.ProcessMatch(resultList, match, loader);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void MatchedDeclarationHandler(List<IDeclaration> resultList, TreeBasedDeclarationSearchStrategy.DeclarationMatch match, IIncompletesStorage loader)
		{
			IDeclaration declaration = GetMainDeclaration(CalcFullChainFromStack(match.Declaration));
			if (declaration != null)
			{
				// For schema-level objects the code goes through a resolved reference to its
				// target. It then queues loads for the target's missing members and for a RowCount
				// that is out of date.
				if ((declaration.Type & DeclarationType.SchemaLevelObjects) != DeclarationType.None)
				{
					ICompositeDeclaration tableSourceDeclaration;
					IDeclarationReference reference = declaration as IDeclarationReference;
					if ((reference != null) && (reference.State != ReferenceState.NotResolved) && (reference.ReferencedDeclaration != null))
					{
						tableSourceDeclaration = reference.ReferencedDeclaration as ICompositeDeclaration;
					}
					else
					{
						tableSourceDeclaration = declaration as ICompositeDeclaration;
					}
					if (tableSourceDeclaration != null)
					{
						if (tableSourceDeclaration.Members.NeedLoadMembers)
						{
							loader.AddUpdateInfo(ZalbeLiaUtils.GetUpdateInfo(tableSourceDeclaration, DeclarationUpdateReason.PropertyRequested, tableSourceDeclaration.Members.LoadUpMask));
						}
						if (tableSourceDeclaration.CheckPropertyStatus("RowCount", PropertyStatus.OutOfDate))
						{
							loader.AddUpdateInfo(ZalbeLiaUtils.GetUpdateInfo(tableSourceDeclaration, DeclarationUpdateReason.PropertyRequested, "RowCount"));
						}
					}
				}
				// Non-schema declarations are added without any load requests.
				resultList.Add(declaration);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private List<IDeclaration> CalcFullChainFromStack(IDeclaration decl)
		{
			List<IDeclaration> fullChain = new List<IDeclaration>();
			IDeclaration[] declStack = this.searchStack.ToArray();
			// The stack's array is reversed and the match is appended, so the match always ends
			// the chain.
			fullChain.AddRange(declStack.Reverse());
			fullChain.Add(decl);
			return fullChain;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IDeclaration GetMainDeclaration(List<IDeclaration> fullChain)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("GetSearchedDeclaration. fullChainCount = {0} SearchCriteriaCount = {1} ActiveNamePart = {2} \r\n", fullChain.Count, quickInfoContext.SearchCriteria.Count, this.quickInfoContext.ActiveNamePartIndex);
			sb.Append("fullChain: ");
			foreach (IDeclaration iDeclaration in fullChain)
			{
				sb.AppendFormat("\"{0}\" ({1}) ({2}); ", iDeclaration.Name, DeclarationType.ToDbObjectConstant(iDeclaration.Type), iDeclaration.GetType());
			}
			sb.Append("\r\nSearchCriteria: ");
			foreach (CriteriaInfo info in this.quickInfoContext.SearchCriteria)
			{
				sb.AppendFormat("\"{0}\"; ", info);
			}
			Tracer.WriteInfoLine(sb.ToString());
			// This is passed by ref because CheckDeclarationChain lowers it when a function-call
			// token uses up a criterion.
			var activeIndex = quickInfoContext.ActiveNamePartIndex;
			var declChain = CheckDeclarationChain(quickInfoContext.SearchCriteria, fullChain, ref activeIndex);

			if (declChain == null)
			{
				return null;
			}
			return declChain[activeIndex];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private List<IDeclaration> CheckDeclarationChain(List<CriteriaInfo> searchCriteria, List<IDeclaration> fullChain, ref int chainActiveIndex)
		{
			List<IDeclaration> resultChain = new List<IDeclaration>();
			// Criteria and chain are walked backwards in step. For example, criteria [dbo,t,c]
			// against chain [db,dbo,t,c] matches c, t and dbo, stops when i reaches -1, and
			// returns [dbo,t,c]. An active index of 2 then picks c.
			int i = searchCriteria.Count - 1;
			int chainIndex = fullChain.Count - 1;
			for (; (i >= 0) && (chainIndex >= 0); chainIndex--)
			{
				// A macro named like the criterion stands in for the chain element. A reference
				// text of three name parts makes chainIndex skip two extra chain elements.
				IDeclarationReference macrosReference = (Macroses != null) ? Algorithms.FindFirstWhere(Macroses, (decl) => decl.Name == searchCriteria[i].Text) as IDeclarationReference : null;
				if (macrosReference != null)
				{
					resultChain.Insert(0, macrosReference);
					if (!string.IsNullOrEmpty(macrosReference.ReferenceText))
					{
						chainIndex -= NameConverter.Split(macrosReference.ReferenceText).Length - 1;
					}
				}
				else if (string.Compare(searchCriteria[i].Text, fullChain[chainIndex].Name, true) == 0 || string.IsNullOrEmpty(searchCriteria[i].Text))
				{
					resultChain.Insert(0, fullChain[chainIndex]);
				}
				else if (FunctionCallOperatorToken.Equal(searchCriteria[i].Text) && i > 0)
				{
					if (string.Compare(searchCriteria[--i].Text, fullChain[chainIndex].Name, true) == 0)
					{
						resultChain.Insert(0, fullChain[chainIndex]);
						if (i < chainActiveIndex)
						{
							chainActiveIndex--;
						}
					}
					else
					{
						return null;
					}
				}
				else
				{
					return null;
				}

				i--;
			}

			// Criteria left over after the chain runs out mean the name is longer than the chain,
			// so null is returned. Extra outer chain elements are allowed.
			if (i > chainIndex)
			{
				return null;
			}

			return resultChain;
		}
	}
}
