/*
 * Records the declarations that own names at a point in a query, each with the lowest nesting
 * level it was added at. Level-zero owners are also kept in a scope list, and owners at other
 * levels in a correlated list. Add fills the level map and, depending on the level, one of the two
 * lists. GetAllOwners, Contains and GetOwnersForContext read the map, and BuildModel turns all
 * three collections into path strings. Clone copies the map and both lists but shares the
 * container, and subclasses can override hiding, context updates, correlated adding and cloning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace Devart.SytaTor.ZalbeLia.Core
{
	public class LocalOwners : ICloneable
	{
		/// <summary>
		/// Maps each owner to the smallest level it was added with, so an owner seen at several
		/// depths is reported at its nearest one.
		/// </summary>
		private IDictionary<IDeclaration, int> localOwners;
		private List<IDeclaration> scopeOwners;
		private List<IDeclaration> correlatedOwners;
		private bool isChanged;

		private IIocContainer container;
		
		public LocalOwners(IIocContainer container)
		{
			Container = container;
		}

		protected LocalOwners(LocalOwners localOwners)
		{
			Container = localOwners.Container;
			// With no source map the copy leaves all three collections null. The lists are copied
			// only alongside an existing map.
			if (localOwners.localOwners == null)
				return;
			this.localOwners = new Dictionary<IDeclaration, int>(localOwners.localOwners);
			if (localOwners.scopeOwners != null)
				scopeOwners  = new List<IDeclaration>(localOwners.scopeOwners);
			if (localOwners.correlatedOwners != null)
				correlatedOwners = new List<IDeclaration>(localOwners.correlatedOwners);
		}

		public bool HasScopeOwners => scopeOwners is {Count: > 0};
		public bool HasCorrelatedOwners => correlatedOwners is {Count: > 0};
		protected IIocContainer Container { get => container; private set => container = value; }

		public bool IsEmpty => localOwners == null || localOwners.Count == 0;

		/// <summary>More than one owner is known.</summary>
		public bool HasMultipleOwners() => localOwners != null && localOwners.Count > 1;

		/// <summary>Set by the search once the owners of the outer (correlated) scopes were collected.</summary>
		public bool AreCorrelatedLocalOwnersLoaded { get; set; }

		private List<string> identificationFieldNames;

		/// <summary>The names of the fields that identify the owners' rows, as the search collected them.</summary>
		public IList<string> GetIdentificationFieldNames() => identificationFieldNames;

		/// <summary>Adds the names that are not there yet.</summary>
		public void JoinIdentificationFieldNames(IEnumerable<string> names)
		{
			if (names == null)
				return;
			identificationFieldNames = identificationFieldNames ?? new List<string>();
			// ToList runs the whole filter before AddRange changes the list, so names are checked
			// only against those present before the call.
			identificationFieldNames.AddRange(names.Where(name => !identificationFieldNames.Contains(name)).ToList());
		}

		/// <summary>
		/// Gives null rather than an empty list when there is no owner of that kind. The read-only
		/// wrapper shows later Adds.
		/// </summary>
		public IList<IDeclaration> ScopeOwners => HasScopeOwners ? scopeOwners.AsReadOnly() : null;
		public IList<IDeclaration> CorrelatedOwners => HasCorrelatedOwners ? correlatedOwners.AsReadOnly() : null;

		public int GetOwnerLevel(IDeclaration owner)
		{
			int ownerLevel;
			// -1 covers both an empty object and an owner that was never added.
			if (IsEmpty || !localOwners.TryGetValue(owner, out ownerLevel))
				return -1;
			return ownerLevel;
		}

		/// <summary>
		/// Once IsUpdatedDependantOwners is set, any owner makes owners applicable; otherwise only
		/// level-zero owners do.
		/// </summary>
		internal bool HasApplicableOwners => IsUpdatedDependantOwners ? !IsEmpty : HasScopeOwners;

		internal bool IsUpdatedDependantOwners { get => isChanged; set => isChanged = value; }

		public void Add(IDeclaration declaration, int level)
		{
			if (level == 0)
			{
				if (scopeOwners == null)
					scopeOwners = new List<IDeclaration>();
				// Lists accept repeats: adding the same declaration twice at level 0 lists it
				// twice, while the map keeps one entry.
				scopeOwners.Add(declaration);
			}
			else
			{
				// At outer levels, select-list aliases are dropped entirely and reach neither the
				// correlated list nor the map.
				if (declaration.Type == DeclarationType.SelectListAlias)
					return;
				AddCorrelatedOwner(declaration);
			}
			
			if (localOwners == null)
				localOwners = new Dictionary<IDeclaration, int>();
			int currentLevel;
			// Keeps the smaller level: adding a table at 2 and then at 1 stores 1, a later 0
			// stores 0, and a later 3 leaves 0.
			if (!localOwners.TryGetValue(declaration, out currentLevel) || currentLevel > level)
				localOwners[declaration] = level;
		}

		public void Add(IEnumerable<IDeclaration> declarations, int level)
		{
			foreach (var declaration in declarations)
			{
				Add(declaration, level);
			}
		}

		public IList<IDeclaration> GetAllOwners(IDeclarationFilter filter = null)
		{
			if (IsEmpty)
				return Array.Empty<IDeclaration>();
			if (filter != null)
			{
				// The filter sees the full owner set before any single owner is tested, so it can
				// judge each owner against the others.
				filter.Init(localOwners.Keys);
				return localOwners.Keys.Where(k => filter.IsAllowed(k)).ToArray();
			}
			// The unfiltered result is a fresh array, so callers cannot change the map through it.
			var owners = new IDeclaration[localOwners.Count];
			localOwners.Keys.CopyTo(owners, 0);
			return owners;
		}

		public IList<IDeclaration> GetOwnersForContext(ICodeContext context, IDeclarationFilter filter)
		{
			// Owners are returned only when the context carries the CorrelatedLocalOwners flag or
			// a level-zero owner exists. Otherwise the result is null, unlike the empty array of
			// GetAllOwners.
			if (!IsEmpty && ((context != null && context.GetFlag("CorrelatedLocalOwners")) || HasScopeOwners))
				return GetAllOwners(filter);
			return null;
		}

		public bool Contains(IDeclaration declaration)
		{
			if (IsEmpty)
				return false;
			if (localOwners.ContainsKey(declaration))
				return true;
			//fallback to typed-references
			foreach (var owner in localOwners.Keys)
			{
				// A declaration also counts as contained when it is, by reference, the type
				// declaration of some typed owner.
				if (owner is ITypedDeclaration typedDeclaration && ReferenceEquals(typedDeclaration.TypeDeclaration, declaration))
					return true;
			}
			return false;
		}

		public virtual bool IsHidden(IDeclaration owner)
		{
			return false;
		}

		public virtual void UpdateLocalOwnersDependentOnContext(SearchStrategyParameters parameters)
		{
		}

		protected virtual void AddCorrelatedOwner(IDeclaration declaration)
		{
			var owners = correlatedOwners ?? (correlatedOwners = new List<IDeclaration>());
			owners.Add(declaration);
		}

		public virtual object Clone()
		{
			return new LocalOwners(this);
		}

		public virtual LocalOwnersModel BuildModel(Devart.SytaTor.IZalbeLiaEnvironmentDescriptor environment, int repositoryVersion)
		{
			// Each declaration becomes a path built for the given repository version, and
			// collections that are null stay null in the model.
			return new LocalOwnersModel {
				ScopeOwners = scopeOwners?.Select(so => DeclarationByPathSearchStrategy.BuildPath(so, repositoryVersion)).ToList(),
				CorrelatedOwners = correlatedOwners?.Select(co => DeclarationByPathSearchStrategy.BuildPath(co, repositoryVersion)).ToList(),
				Levels = localOwners?.ToDictionary(f => DeclarationByPathSearchStrategy.BuildPath(f.Key, repositoryVersion), f => f.Value)
			};
		}
	}
}
