/*
 * Looks for a declaration whose name equals a new name, ignoring case, and that is not at the
 * given path's own location, and returns the first match or null. The constructor turns the path's
 * ancestors into a chain, outermost first. Lookup follows that chain down through scopes and
 * composite members, so names are compared only at the path's own nesting. Each scope is first
 * narrowed to the one containing the path's start and searched depth-first. For a correlated
 * scope, the scopes that follow are then searched one level at a time.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
	internal class DeclarationsSearchStrategy : IDeclarationSearchStrategy<IDeclaration>
	{
		private readonly string newName;

		/// <summary>
		/// Ancestors of path, excluding path itself, stopping before the first ancestor flagged
		/// FromListItem. For example, path → B → A → null gives [A, B], and path → B →
		/// X(FromListItem) gives [B].
		/// </summary>
		private readonly List<Devart.SytaTor.ZalbeLia.Core.Features.Common.Models.DeclarationPath> parentPaths;

		private readonly Devart.SytaTor.ZalbeLia.Core.Features.Common.Models.DeclarationPath path;

		private readonly Devart.SytaTor.ZalbeLia.Core.Search.SearchStrategyParameters parameters;

		public DeclarationsSearchStrategy(string newName, Devart.SytaTor.ZalbeLia.Core.Features.Common.Models.DeclarationPath path, Devart.SytaTor.ZalbeLia.Core.Search.SearchStrategyParameters parameters)
		{
			Guard.ArgumentNotNullOrEmpty(newName, "newName");
			Devart.ComponentModel.Argument.VerifyNotNull(path, "path");
			this.newName = newName;
			this.path = path;
			this.parameters = parameters;
			parentPaths = new List<Devart.SytaTor.ZalbeLia.Core.Features.Common.Models.DeclarationPath>();
			// Inserting at index 0 reverses the upward walk, so index 0 is the outermost ancestor
			// and indexes match the levels used by FindInMembers.
			for (Devart.SytaTor.ZalbeLia.Core.Features.Common.Models.DeclarationPath parent = path.Parent; parent != null && !IsFromListItem(parent); parent = parent.Parent)
			{
				parentPaths.Insert(0, parent);
			}
		}

		public bool IsFromListItem(Devart.SytaTor.ZalbeLia.Core.Features.Common.Models.DeclarationPath path)
		{
			return (path.Type & Devart.SytaTor.DeclarationRepository.DeclarationType.FromListItem) != 0;
		}

		public IDeclaration Search(IList<IScope> list, IIncompletesStorage loader)
		{
			// Only a script location carries a point. Otherwise location is InvalidPoint and each
			// scope is searched whole instead of being narrowed by FindScope.
			var location = (path.Location.Type == LocationType.Script) ? ((IScriptLocation)path.Location).Span.Start : PointExtensions.InvalidPoint;
			Devart.SytaTor.IDeclaration declaration = null;
			for (int i = 0; i < list.Count && declaration == null; i++)
			{
				Devart.SytaTor.IScope scope = list[i];
				if (!((PointExtensions.IsInvalidPoint(location) ? scope : Devart.SytaTor.ZalbeLia.Core.Search.TreeBasedDeclarationSearchStrategy.FindScope(scope, location, parameters)) is Devart.SytaTor.DeclarationRepository.IScriptScope scriptScope))
				{
					continue;
				}
				declaration = FindInScopeTree(scriptScope);
				// Runs only while nothing is found and the scope is correlated. Each next scope is
				// searched without its children, and a null next scope ends the walk.
				while (declaration == null && Devart.SytaTor.ZalbeLia.Core.Search.TreeBasedDeclarationSearchStrategy.IsCorrelatedScope(scriptScope))
				{
					Devart.SytaTor.DeclarationRepository.ScriptScope val = Devart.SytaTor.ZalbeLia.Core.Search.TreeBasedDeclarationSearchStrategy.GetNextScope(scriptScope);
					scriptScope = val;
					if (val == null)
					{
						break;
					}
					declaration = FindInScope(scriptScope);
				}
			}
			return declaration;
		}

		public IDeclaration FilterResults(IDeclaration declaration)
		{
			return declaration;
		}

		private Devart.SytaTor.IDeclaration FindInScopeTree(Devart.SytaTor.DeclarationRepository.IScriptScope scriptScope)
		{
			Devart.SytaTor.IDeclaration decl = FindInScope(scriptScope);
			if (decl == null)
			{
				foreach (Devart.SytaTor.DeclarationRepository.IScriptScope item in scriptScope.GetScopes())
				{
					decl = FindInScopeTree(item);
					if (decl != null)
					{
						break;
					}
				}
			}
			return decl;
		}

		/// <summary>
		/// With an ancestor chain, only the declaration equal to parentPaths[0] is followed into
		/// its members at level 1. If that finds nothing, the scan goes on with the other
		/// declarations.
		/// </summary>
		private Devart.SytaTor.IDeclaration FindInScope(Devart.SytaTor.IScope scope)
		{
			Devart.SytaTor.IDeclaration result = null;
			foreach (Devart.SytaTor.IDeclaration allDeclaration in scope.GetAllDeclarations())
			{
				if (parentPaths.Count > 0)
				{
					if (allDeclaration == parentPaths[0])
					{
						result = FindInMembers(allDeclaration, 1);
					}
				}
				else if (string.Equals(allDeclaration.Name, newName, StringComparison.InvariantCultureIgnoreCase) && !IsSameLocation(allDeclaration))
				{
					result = allDeclaration;
				}
				if (result != null)
				{
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// True only for script locations with the same moniker and the same span start, which
		/// keeps the declaration at path's own place from matching itself.
		/// </summary>
		private bool IsSameLocation(Devart.SytaTor.IDeclaration declarationThatCanBeFound)
		{
			IScriptLocation scriptLocation = declarationThatCanBeFound.Location as IScriptLocation;
			if (scriptLocation != null && path.Location is IScriptLocation scriptLocation2 && scriptLocation.Moniker == scriptLocation2.Moniker)
			{
				return scriptLocation.Span.Start == scriptLocation2.Span.Start;
			}
			return false;
		}

		/// <summary>
		/// While level is below the chain length, the member equal to parentPaths[level] is
		/// descended into at level + 1. At the chain length, members are compared by name. A
		/// non-composite declaration yields null, and the first hit ends both loops.
		/// </summary>
		private Devart.SytaTor.IDeclaration FindInMembers(Devart.SytaTor.IDeclaration decl, int level)
		{
			Devart.SytaTor.IDeclaration result = null;
			Devart.SytaTor.DeclarationRepository.ICompositeDeclaration compositeDeclaration = decl as Devart.SytaTor.DeclarationRepository.ICompositeDeclaration;
			if (compositeDeclaration != null)
			{
				foreach ((BitSet, IEnumerable<Devart.SytaTor.IDeclaration>) item in ((IDeclarationCollectionView)compositeDeclaration.Members).GroupByType((BitSet)null))
				{
					foreach (Devart.SytaTor.IDeclaration declaration in item.Item2)
					{
						if (parentPaths.Count > level)
						{
							if (declaration == parentPaths[level])
							{
								result = FindInMembers(declaration, level + 1);
							}
						}
						else if (string.Equals(declaration.Name, newName, StringComparison.InvariantCultureIgnoreCase) && !IsSameLocation(declaration))
						{
							result = declaration;
						}
						if (result != null)
						{
							break;
						}
					}
					if (result != null)
					{
						break;
					}
				}
			}
			return result;
		}
	}
}
