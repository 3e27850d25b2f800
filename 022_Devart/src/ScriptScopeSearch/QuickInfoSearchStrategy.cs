/*
 * Finds the declarations to show in a quick info tooltip. For an all-columns prompt the first
 * script scope yields one composite asterisk declaration holding copies of the table-source
 * columns, and no scope reaches the base search. For other prompts a declaration in the initial
 * script whose text span covers the tooltip position wins; failing that, the base search reports
 * matches through the handler overrides, which rebuild each match's parent chain and line it up
 * against the typed name parts from the end. Once a result is found, later matches are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Wintellect.PowerCollections;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace ScriptScopeSearch
{
	internal class QuickInfoSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
	{
		private IDeclaration _ProcDeclarationCanBeExec;
		private List<IDeclaration> _CurrentStackDecls;
		/// <summary>
		/// Makes the column gathering run once per strategy instance, for the first script scope
		/// only.
		/// </summary>
		private bool _ColumnsSearched = false;
		private TableSourceColumnsSearcher _TableSourceColumnsSearcher;

		private IQuickInfoContext _QuickInfoContext;

		public QuickInfoSearchStrategy(IIocContainer container, SearchStrategyParameters searchParameters)
			: base(container, searchParameters)
		{
			_QuickInfoContext = searchParameters.SyntaxContext as IQuickInfoContext;

			Resolver = container.Resolve<IDeclarationResolver>(searchParameters.Environment);
		}

		/// <summary>
		/// Created on first use from this strategy's container, resolver and parameters.
		/// </summary>
		private TableSourceColumnsSearcher TableSourceColumnsSearcher
		{
			get
			{
				if (_TableSourceColumnsSearcher == null)
				{
					_TableSourceColumnsSearcher = new TableSourceColumnsSearcher(this.Container, this.Resolver, this.Parameters);
				}

				return _TableSourceColumnsSearcher;
			}
		}

		#region IDeclarationSearchStrategy<IList<IDeclaration>> Members

		public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage incompletes)
		{
			return this.SearchInScopes(scopes, incompletes);
		}

		#endregion

		protected override List<IDeclaration> SearchInScopeInternal(IScope scope, IIncompletesStorage incompletes)
		{
			List<IDeclaration> res = new List<IDeclaration>();
			QuickInfoPromptType pt = _QuickInfoContext.Type;

			ScriptScope gs = scope as ScriptScope;
			if (gs != null)
			{
				if (!_ColumnsSearched && pt == QuickInfoPromptType.AllColumns)
				{
					_ColumnsSearched = true;

					List<IDeclaration> columns = TableSourceColumnsSearcher.GetColumns(scope, incompletes);
					if (columns != null && columns.Count > 0)
					{
						CompositeDeclaration cd = new CompositeDeclaration(
							ZalbeLiaSR.AsteriskDeclarationCaption,
							DeclarationType.MultiColumn,
							-1,
							scope.Location);

						foreach (IDeclaration col in columns)
						{
							// Each column is cloned so the composite gets its own member objects.
							cd.Members.Add((IDeclaration)((ICloneable)col).Clone());
						}

						res.Add(cd as IDeclaration);
					}
				}
				else if (pt != QuickInfoPromptType.AllColumns)
				{
					IDeclaration d = this.FindDeclForShowingInfo(gs.GetAllDeclarations(), incompletes);
					if (d != null)
					{
						return new List<IDeclaration> {d};
					}
				}
			}

			// All-columns prompts stop here: scopes after the first, and non-script scopes, return
			// an empty list.
			if (pt == QuickInfoPromptType.AllColumns)
			{
				return res;
			}

			return base.SearchInScopeInternal(scope, incompletes);
		}

		/// <summary>
		/// Accepts only declarations from the initial script file that carry a text span and are
		/// not built-in references.
		/// </summary>
		private bool NeedSearchInInitialFile(IDeclaration decl)
		{
			IDeclarationProperties props = decl.Properties;
			return props != null && !props.IsPropertySupported("BuiltInReference") &&
			       props.IsPropertySupported("TextSpan") &&
			       props.IsPropertySupported("ScriptMoniker") &&
			       (props.GetProperty<string>("ScriptMoniker") == this.initialScriptScope.Location.Moniker);
		}

		/// <summary>
		/// Depth-first over the list: a declaration whose span contains the position is resolved
		/// and returned at once; otherwise its members are searched only when the code context
		/// expects a declaration. Returns null when nothing matches.
		/// </summary>
		private IDeclaration FindDeclForShowingInfo(IList<IDeclaration> declarations, IIncompletesStorage incompletes)
		{
			IDeclaration res = null;
			if (declarations != null && declarations.Count > 0)
			{
				foreach (IDeclaration d in declarations)
				{
					if (NeedSearchInInitialFile(d))
					{
						var span = d.Properties.GetProperty<TextSpan>("TextSpan");
						if (span.Contains(_QuickInfoContext.Position) == 0)
						{
							Resolver.Resolve(d, Parameters.DefaultOwners, false, incompletes);
							res = d;
							break;
						}

						ICompositeDeclaration composite = d as ICompositeDeclaration;
						if (composite != null && Parameters.CodeContext.GetFlag("DeclarationExpected"))
						{
							res = this.FindDeclForShowingInfo(composite.Members.GetAllMembers(), incompletes);
							if (res != null)
							{
								break;
							}
						}
					}
				}
			}

			return res;
		}

		#region Process Found Matches (Events Overrides)

		protected override void ProcessMatch(
			List<IDeclaration> resultList,
			DeclarationMatch match,
			IIncompletesStorage incompletes)
		{
			// Virtual script owners never produce a result.
			if (resultList.Count > 0 || match.Declaration is ScriptVirtualOwner)
			{
				return;
			}

			this._ProcDeclarationCanBeExec = null;

			// The procedure candidate is cleared on each match and set, with a fresh stack list,
			// only when the match node defines a stack.
			if (match.Node.StackDefined)
			{
				this._ProcDeclarationCanBeExec = match.Declaration;
				_CurrentStackDecls = new List<IDeclaration>();
			}

			base.ProcessMatch(resultList, match, incompletes);
		}

		protected override void MatchedDeclarationHandler(
			List<IDeclaration> resultList,
			DeclarationMatch match,
			IIncompletesStorage incompletes)
		{
			IDeclaration decl = this.GetSearchedDeclaration(GetFullChain(match.Declaration));

			if (decl != null)
			{
				// Schema-level objects get their members queued for loading; for a complete
				// reference the referenced declaration is loaded, otherwise the declaration
				// itself.
				if ((decl.Type & DeclarationType.SchemaLevelObjects) != 0)
				{
					ICompositeDeclaration composite = null;

			        IDeclarationReference dRef = decl as IDeclarationReference;
					if (dRef != null && dRef.State != ReferenceState.Partial && dRef.ReferencedDeclaration != null)
					{
							composite = dRef.ReferencedDeclaration as ICompositeDeclaration;
					}
                    else
					{
				          composite = decl as ICompositeDeclaration;
					}

					if (composite != null && composite.Members.NeedLoadMembers)
					{
						incompletes.AddUpdateInfo(
							composite.GetUpdateInfo(
								DeclarationUpdateReason.LoadOnly,
								composite.Members.LoadUpMask));
					}
				}
				
				resultList.Add(decl);
			}
		}

		protected override void CurrentStackDeclarationHandler(IDeclaration decl)
		{
			// Stack declarations are collected only while a procedure candidate is set.
			if (_ProcDeclarationCanBeExec != null)
			{
				_CurrentStackDecls.Add(decl);
			}
		}

		protected override void ResetStackDeclarationHandler()
		{
			if (_CurrentStackDecls != null)
				_CurrentStackDecls.Clear();
		}

		protected override void TopStackDeclarationHandler(
			List<IDeclaration> resultList,
			IDeclaration decl,
			IList<IDeclaration> members)
		{
			// The candidate's own chain is extended with the collected stack declarations before
			// it is aligned with the typed name.
			List<IDeclaration> procDeclChain = GetFullChain(_ProcDeclarationCanBeExec);

			procDeclChain.AddRange(_CurrentStackDecls);
			IDeclaration d = GetSearchedDeclaration(procDeclChain);
			if (d != null)
			{
				resultList.Add(GetSearchedDeclaration(procDeclChain));
			}
		}

		private List<IDeclaration> GetFullChain(IDeclaration d)
		{
			List<IDeclaration> resultDeclChain = new List<IDeclaration>();

			// Walks from d up through its parents, inserting at the front so the chain runs from
			// root to d. An unreal ancestor is replaced by the search-stack entry at index count
			// minus one, or dropped when the chain is empty or no such entry exists. Example: d,
			// an unreal parent, a real grandparent gives [grandparent, stack[0], d].
			IDeclaration[] currStackDeclChain = searchStack.ToArray();

			for (IDeclaration declaration = d; declaration != null; declaration = declaration.Parent)
			{
				if (!declaration.IsUnreal())
				{
					resultDeclChain.Insert(0, declaration);
				}
				else if (resultDeclChain.Count > 0 && currStackDeclChain.Length > (resultDeclChain.Count - 1))
				{
					resultDeclChain.Insert(0, currStackDeclChain[resultDeclChain.Count - 1]);
				}
				
			}
			
			return resultDeclChain;
		}

		private IDeclaration GetSearchedDeclaration(List<IDeclaration> fullChain)
		{
			StringBuilder str = new StringBuilder();
			str.AppendFormat(
				"GetSearchedDeclaration. fullChainCount = {0} SearchCriteriaCount = {1} ActiveNamePart = {2} \r\n",
				fullChain.Count,
				this._QuickInfoContext.SearchCriteria.Count,
				this._QuickInfoContext.ActiveNamePartIndex);

			str.Append("fullChain: ");
			foreach (IDeclaration decl in fullChain)
			{
				str.AppendFormat("\"{0}\" ({1}) ({2}); ", decl.Name, DeclarationType.ToDbObjectConstant(decl.Type), decl.GetType());
			}

			str.Append("\r\nSearchCriteria: ");
			foreach (string searchCriterium in _QuickInfoContext.SearchCriteria)
			{
				str.AppendFormat("\"{0}\"; ", searchCriterium);
			}

			Tracer.WriteInfoLine(str.ToString());


			// Copied so the alignment can lower it when a call operator part is skipped.
			int nameIndex = _QuickInfoContext.ActiveNamePartIndex;

			List<IDeclaration> declChain = GetSearchedDeclarationChain(
				_QuickInfoContext.SearchCriteria,
				fullChain,
				ref nameIndex);

			if (declChain == null)
			{
				return null;
			}

			return declChain[nameIndex];
		}

		/// <summary>
		/// Aligns typed name parts with declarations from the last of each backwards; names compare
		/// case-insensitively and an empty part matches any declaration. A macro with the part's
		/// exact name is taken instead and consumes as many declarations as NameConverter.Split
		/// finds parts in its reference text. Example: parts [pkg, proc, call, col] with active
		/// index 3 against [pkg, proc, col]: col matches, the call part steps back to proc, which
		/// matches and lowers the index to 2, then pkg matches, so col is returned.
		/// </summary>
		private List<IDeclaration> GetSearchedDeclarationChain(
			List<string> enteredName,
			List<IDeclaration> declarations,
			ref int correctNameIndex)
		{
			List<IDeclaration> searchedDecls = new List<IDeclaration>();

			int i = enteredName.Count - 1;
			int j = declarations.Count - 1;

			for (; i >= 0 && j >= 0; --i, --j)
			{
				IDeclarationReference macro =
					Macroses != null
						? Algorithms.FindFirstWhere(Macroses, (IDeclaration decl) => decl.Name == (enteredName[i])) as IDeclarationReference
						: null;

				if (macro != null)
				{
					searchedDecls.Insert(0, macro);

					if (!string.IsNullOrEmpty(macro.ReferenceText))
					{
						j -= NameConverter.Split(macro.ReferenceText).Length - 1;
					}
				}
				else if (string.Compare(enteredName[i], declarations[j].Name, true) == 0 || string.IsNullOrEmpty(enteredName[i]))
				{
					searchedDecls.Insert(0, declarations[j]);
				}
				else if (FunctionCallOperatorToken.Equal(enteredName[i]) && i > 0)
				{
					//go to the method call
					if (string.Compare(enteredName[--i], declarations[j].Name, true) == 0)
					{
						searchedDecls.Insert(0, declarations[j]);
						if (i < correctNameIndex)
						{
							--correctNameIndex;
						}
						continue;
					}
					return null;
				}
				else
				{
					return null;
				}
			}

			// Typed parts left over with no declaration to match make the alignment fail.
			if (i > j)
			{
				return null;
			}

			return searchedDecls;
		}

		#endregion
	}
}
