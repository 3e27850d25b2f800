/*
 * Finds the one declaration a quick-info prompt refers to. A lone search criterion that names a
 * macro returns that macro directly. Otherwise each scope is searched: a SELECT prompt yields one
 * composite holding clones of the columns an asterisk expands to, and other prompts first look for
 * a script-local declaration whose text span contains the prompt position. Base-class matches are
 * reduced to a single declaration by building the owner chain from searchStack plus the match and
 * aligning it right to left with the search criteria. Schema-level results whose members are not
 * loaded get a reload queued on the incompletes storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;
using Wintellect.PowerCollections;

namespace QuickInfoSearch
{
	internal class QuickInfoSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
	{
		/// <summary>
		/// Ensures asterisk columns are expanded only for the first script scope this instance
		/// searches.
		/// </summary>
		bool asteriskProcessed;

		/// <summary>
		/// The searcher
		/// </summary>
		TableSourceColumnsSearcher columnsSearcher;

		/// <summary>
		/// Quick info context
		/// </summary>
		IQuickInfoContext quickInfoContext;

		public QuickInfoSearchStrategy(IIocContainer container, SearchStrategyParameters parameters) : base(container, parameters)
		{
			quickInfoContext = parameters.SyntaxContext as IQuickInfoContext;
			Resolver = container.Resolve<IDeclarationResolver>(parameters.Environment);
		}

		/// <summary>
		/// Created on first use and reused for the rest of the search.
		/// </summary>
		TableSourceColumnsSearcher GetColumnsSearcher()
		{
			if (columnsSearcher == null)
				columnsSearcher = new TableSourceColumnsSearcher(Container, Resolver, Parameters);
			return columnsSearcher;
		}

		public new IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage a)
		{
			return SearchInScopes(scopes, a);
		}

		protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage a)
		{
			// Only a one-part name can name a macro. The first macro whose name equals the text
			// exactly (case-sensitive) is returned alone, and the scope search is skipped.
			if (Parameters.SyntaxContext.SearchCriteria.Count == 1)
			{
				string macros = Parameters.SyntaxContext.SearchCriteria.First().Text;

				IDeclaration docrule = Macroses?.FirstOrDefault(f => f.Name == macros);
				if (docrule != null)
					return new List<IDeclaration> {docrule};
			}

			return base.SearchInternal(scopes, a);
		}

		protected override List<IDeclaration> SearchInScopeInternal(IScope a, IIncompletesStorage c)
		{
			List<IDeclaration> d = new List<IDeclaration>();

			var currentQuickInfoType = quickInfoContext.Type;

			if (a is ScriptScope)
			{
				// For a SELECT prompt the first script scope yields the expanded "*" columns;
				// later scopes add nothing.
				if (!asteriskProcessed && currentQuickInfoType == QuickInfoPromptType.Select)
				{
					asteriskProcessed = true;
					List<IDeclaration> f = GetColumnsSearcher().GetColumns(a, c);
					if (f != null && f.Count > 0)
					{
						CompositeDeclaration composite = new CompositeDeclaration(ZalbeLiaSR.AsteriskDeclarationCaption, DeclarationType.MultiColumn, -1, a.Location);
						foreach (IDeclaration information in f)
							composite.Members.Add((IDeclaration)((ICloneable)information).Clone());
						d.Add(composite);
					}
				}
				else if (currentQuickInfoType != QuickInfoPromptType.Select)
				{
					// A script-local declaration covering the position ends this scope's search at
					// once, without the base search.
					var declaration = FindDeclarationAtPosition(((ScriptScope)a).GetAllDeclarations(), c);
					if (declaration != null)
						return new List<IDeclaration> {declaration};
				}
			}

			// SELECT prompts never reach the base search, so scopes after the first return an
			// empty list.
			if (currentQuickInfoType == QuickInfoPromptType.Select)
				return d;

			return base.SearchInScopeInternal(a, c);
		}

		/// <summary>
		/// Script-local means the declaration has properties, is not a built-in reference, has a
		/// text span, and has a script moniker equal to the initial script scope's moniker.
		/// </summary>
		bool IsScriptLocalDeclaration(IDeclaration a)
		{
			IDeclarationProperties declarationProperties = a.Properties;

			return declarationProperties != null
				&& !declarationProperties.IsPropertySupported("BuiltInReference")
				&& declarationProperties.IsPropertySupported("TextSpan")
				&& declarationProperties.IsPropertySupported("ScriptMoniker")
				&& declarationProperties.GetProperty<string>("ScriptMoniker") == initialScriptScope.Location.Moniker;
		}

		/// <summary>
		/// Searches depth first. The first script-local declaration whose span Contains result is 0
		/// for the position is resolved and returned. Composite members are searched only when the
		/// code context has the DeclarationExpected flag. Returns null for null or empty input.
		/// </summary>
		IDeclaration FindDeclarationAtPosition(IList<IDeclaration> declarations, IIncompletesStorage a)
		{
			IDeclaration decl = null;
			if (declarations != null && declarations.Count > 0)
			{
				foreach (IDeclaration decl1 in declarations)
				{
					if (IsScriptLocalDeclaration(decl1))
					{
						if (decl1.Properties.GetProperty<TextSpan>("TextSpan").Contains(quickInfoContext.Position) == 0)
						{
							Resolver.Resolve(decl1, Parameters.DefaultOwners, false, a);
							decl = decl1;
							break;
						}
						else if (decl1 is ICompositeDeclaration)
							if (Parameters.CodeContext.GetFlag("DeclarationExpected"))
							{
								if ((decl = FindDeclarationAtPosition(((ICompositeDeclaration)decl1).Members.GetAllMembers(), a)) != null)
									break;
							}
					}
				}
			}

			return decl;
		}

		protected override void ProcessMatch(List<IDeclaration> resultList, TreeBasedDeclarationSearchStrategy.DeclarationMatch a, IIncompletesStorage c)
		{
			// Keeps at most one result: once the list holds an entry, or when the match is a
			// ScriptVirtualOwner, the match is dropped.
			if (resultList.Count > 0 || a.Declaration is ScriptVirtualOwner)
				return;
			base.ProcessMatch(resultList,a, c);
		}

		protected override void MatchedDeclarationHandler(List<IDeclaration> resultList, TreeBasedDeclarationSearchStrategy.DeclarationMatch match, IIncompletesStorage loader)
		{
			IDeclaration declaration = GetSearchedDeclaration(BuildFullChain(match.Declaration));
			if (declaration != null)
			{
				// Only schema-level objects get member loading. A reference that is not Unresolved
				// and has a target is followed, so the target's members are the ones queued.
				if ((declaration.Type & DeclarationType.SchemaLevelObjects) != DeclarationType.None)
				{
					ICompositeDeclaration declaration1;
					if (declaration is IDeclarationReference && ((IDeclarationReference) declaration).State != ReferenceState.Unresolved && ((IDeclarationReference) declaration).ReferencedDeclaration != null)
						declaration1 = ((IDeclarationReference) declaration).ReferencedDeclaration as ICompositeDeclaration;
					else
						declaration1 = declaration as ICompositeDeclaration;

					if (declaration1 != null && declaration1.Members.NeedLoadMembers)
						loader.AddUpdateInfo(ZalbeLiaUtils.GetUpdateInfo(declaration1, DeclarationUpdateReason.Corrupted, declaration1.Members.LoadUpMask));
				}
				resultList.Add(declaration);
			}
		}

		List<IDeclaration> BuildFullChain(IDeclaration a)
		{
			List<IDeclaration> d = new List<IDeclaration>();
			// The reversed searchStack array is followed by the match, so the chain always ends
			// with the matched declaration, which is where MatchChain starts aligning.
			IDeclaration[] C = searchStack.ToArray();
			d.AddRange(C.Reverse());
			d.Add(a);
			return d;
		}

		IDeclaration GetSearchedDeclaration(List<IDeclaration> fullChain)
		{
			var sb = new StringBuilder();
			sb.AppendFormat("GetSearchedDeclaration. fullChainCount = {0} SearchCriteriaCount = {1} ActiveNamePart = {2} \r\n"
				, fullChain.Count, quickInfoContext.SearchCriteria.Count, quickInfoContext.ActiveNamePartIndex);

			sb.Append("fullChain: ");
			foreach (var d in fullChain)
				sb.AppendFormat("\"{0}\" ({1}) ({2}); ", d.Name, DeclarationType.ToDbObjectConstant(d.Type), ((object)d).GetType());

			sb.Append("\r\nSearchCriteria: ");
			foreach (var d in quickInfoContext.SearchCriteria)
				sb.AppendFormat("\"{0}\"; ", d);

			Tracer.WriteInfoLine(sb.ToString());

			// Passed by ref because MatchChain lowers it when a call operator folds two criteria
			// onto one declaration; it then indexes the returned chain.
			int num = quickInfoContext.ActiveNamePartIndex;
			List<IDeclaration> resultDeclarationChain = MatchChain(quickInfoContext.SearchCriteria, fullChain, ref num);
			if (resultDeclarationChain == null)
				return null;

			return resultDeclarationChain[num];
		}

		/// <summary>
		/// Walks criteria and declarations from the end; names compare case-insensitively, and an
		/// empty criterion matches anything. For example, criteria [dbo, t, col] against chain [db,
		/// dbo, t, col] match col, t and dbo in turn, then stop with i = -1 and c = 0. The method
		/// returns [dbo, t, col], and an active index of 2 selects col.
		/// </summary>
		List<IDeclaration> MatchChain(List<CriteriaInfo> searchCriteria, List<IDeclaration> declarations, ref int a)
		{
			List<IDeclaration> d = new List<IDeclaration>();

			int i = searchCriteria.Count - 1;
			int c = declarations.Count - 1;
			for (; i >= 0 && c >= 0; c--)
			{
				// A criterion naming a macro puts the macro in place of the declaration, and c
				// skips the extra parts of its reference text. For example, a reference text that
				// splits into 3 parts moves c back 2 more.
				IDeclarationReference decl = Macroses != null ? Algorithms.FindFirstWhere(Macroses, macro => macro.Name == searchCriteria[i].Text) as IDeclarationReference : null;
				if (decl != null)
				{
					d.Insert(0, decl);
					if (!string.IsNullOrEmpty(decl.ReferenceText))
						c -= NameConverter.Split(decl.ReferenceText).Length - 1;
				}
				else if (string.Compare(searchCriteria[i].Text, declarations[c].Name, true) == 0 || string.IsNullOrEmpty(searchCriteria[i].Text))
					d.Insert(0, declarations[c]);
				else if (FunctionCallOperatorToken.Equal(searchCriteria[i].Text) && i > 0 && string.Compare(searchCriteria[--i].Text, declarations[c].Name, true) == 0)
				{
					d.Insert(0, declarations[c]);
					if (i < a)
					{
						a--;
					}
				}
				else
					return null;
				i--;
			}

			// Returns null when criteria are left unmatched after the chain runs out. Declarations
			// left at the front of the chain are allowed.
			if (i > c)
				return null;

			return d;
		}
	}
}
