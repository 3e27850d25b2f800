/*
 * Keeps the declarations that act as owners for name lookup, each with a level. Add puts level-0
 * owners in the scope-owner list and any other level in the correlated list through the
 * overridable AddCorrelatedOwner. A dictionary keeps the lowest level seen per declaration, so the
 * lists may hold duplicates but the dictionary does not. Queries read the dictionary, while the
 * lists are exposed read-only, or as null when empty. Clone copies the dictionary and lists into
 * new containers that share the same declaration objects.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class LocalOwners : ILocalOwners, ICloneable
	{
		/// <summary>
		/// Stays null until the first Add; IsEmpty treats null and an empty dictionary alike.
		/// </summary>
		IDictionary<IDeclaration, int> levels;
		List<IDeclaration> scopeOwners;
		List<IDeclaration> correlatedOwners;

		public LocalOwners()
		{
		}

		/// <summary>
		/// Lists are copied only when levels exists; Add always fills levels, so an instance built
		/// through Add is copied completely.
		/// </summary>
		protected LocalOwners(LocalOwners localOwners)
		{
			if (localOwners.levels != null)
			{
				this.levels = new Dictionary<IDeclaration, int>(localOwners.levels);
				if (localOwners.scopeOwners != null)
					this.scopeOwners = new List<IDeclaration>(localOwners.scopeOwners);
				if (localOwners.correlatedOwners != null)
					this.correlatedOwners = new List<IDeclaration>(localOwners.correlatedOwners);
			}
		}

		public bool HasScopeOwners
		{
			get { return scopeOwners != null && scopeOwners.Count > 0; }
		}

		public bool HasCorrelatedOwners
		{
			get { return correlatedOwners != null && correlatedOwners.Count > 0; }
		}

		public bool IsEmpty
		{
			get { return this.levels == null || this.levels.Count == 0; }
		}

		/// <summary>
		/// Returns null rather than an empty list when there are no scope owners.
		/// </summary>
		public IList<IDeclaration> ScopeOwners
		{
			get
			{
				if (!this.HasScopeOwners)
					return null;
				return this.scopeOwners.AsReadOnly();
			}
		}

		public IList<IDeclaration> CorrelatedOwners
		{
			get
			{
				if (!this.HasCorrelatedOwners)
					return null;
				return this.correlatedOwners.AsReadOnly();
			}
		}

		/// <summary>
		/// Returns -1 both for an empty instance and for an owner that was never added.
		/// </summary>
		public int GetOwnerLevel(IDeclaration owner)
		{
			int level = -1;
			if (this.IsEmpty || !this.levels.TryGetValue(owner, out level))
				return -1;
			return level;
		}

		public void Add(IDeclaration declaration, int level)
		{
			if (level == 0)
			{
				if (this.scopeOwners == null)
					this.scopeOwners = new List<IDeclaration>();
				this.scopeOwners.Add(declaration);
			}
			else
				AddCorrelatedOwner(declaration);
			if (this.levels == null)
				this.levels = new Dictionary<IDeclaration, int>();
			int savedLevel;
			// Only a lower level overwrites. For example, adding X at 2 and then at 0 stores 0,
			// and adding at 0 and then at 2 keeps 0. In both cases X appears in both lists.
			if (!this.levels.TryGetValue(declaration, out savedLevel) || savedLevel > level)
				this.levels[declaration] = level;
		}

		public void Add(IEnumerable<IDeclaration> declarations, int level)
		{
			foreach (IDeclaration decl in declarations)
				Add(decl, level);
		}

		/// <summary>
		/// Returns a new list of the distinct owners, in dictionary key order.
		/// </summary>
		public IList<IDeclaration> GetAllOwners()
		{
			var list = new List<IDeclaration>();
			if (!this.IsEmpty)
				list.AddRange(this.levels.Keys);
			return list;
		}

		public IList<IDeclaration> GetOwnersForContext(ICodeContext context)
		{
			// All owners are returned when the context carries the CorrelatedLocalOwners flag or
			// at least one scope owner exists; otherwise the result is null.
			return !this.IsEmpty && (context != null && ZalbeLiaExtensionUtils.GetFlag(context, "CorrelatedLocalOwners") || this.HasScopeOwners)
			       	? this.GetAllOwners()
			       	: null;
		}

		public bool Contains(IDeclaration declaration)
		{
			bool flag = false;
			if (!this.IsEmpty)
			{
				flag = this.levels.ContainsKey(declaration);
				if (!flag)
				{
					// If the declaration was not added itself, a saved typed declaration whose
					// TypeDeclaration is that same object also counts as a match.
					foreach (IDeclaration savedDecl in this.levels.Keys)
					{
						ITypedDeclaration typedDecl = savedDecl as ITypedDeclaration;
						flag = (typedDecl != null) && object.ReferenceEquals(typedDecl.TypeDeclaration, declaration);
						if (flag)
							break;
					}
				}
			}
			return flag;
		}

		/// <summary>
		/// The base class never hides an owner.
		/// </summary>
		public virtual bool IsHidden(IDeclaration owner)
		{
			return false;
		}

		protected virtual void AddCorrelatedOwner(IDeclaration declaration)
		{
			if (this.correlatedOwners == null)
				this.correlatedOwners = new List<IDeclaration>();
			this.correlatedOwners.Add(declaration);
		}

		public virtual object Clone()
		{
			return new LocalOwners(this);
		}
	}
}
