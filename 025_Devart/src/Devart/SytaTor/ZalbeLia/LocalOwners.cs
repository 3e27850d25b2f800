/*
 * Records the declarations that own the current local context, each with a level, and keeps level
 * 0 owners apart from the rest. Add stores each declaration in the owners map at the lowest level
 * it was given. It also appends the declaration to the scope list for level 0, or through the
 * overridable AddCorrelatedOwner to the correlated list for other levels. Lookups and the owner
 * lists all read these three collections, and Clone copies the collections while sharing the
 * declarations.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    public class LocalOwners : ILocalOwners,ICloneable
    {
        private IDictionary<IDeclaration, int> owners;
        private List<IDeclaration> scopeOwners;
        private List<IDeclaration> correlatedOwners;

        public LocalOwners()
        { }

        protected LocalOwners(LocalOwners localOwners)
        {
            // When the map is null nothing is copied, so a source that never had Add called gives
            // an empty clone.
            if (localOwners.owners != null)
            {
                this.owners = new Dictionary<IDeclaration, int>(localOwners.owners);
                if (localOwners.scopeOwners != null)
                    this.scopeOwners = new List<IDeclaration>(localOwners.scopeOwners);
                if (localOwners.correlatedOwners != null)
                    this.correlatedOwners = new List<IDeclaration>(localOwners.correlatedOwners);
            }
        }

        #region ILocalOwners Members

        public bool HasScopeOwners
        {
            get { return this.scopeOwners != null && this.scopeOwners.Count > 0; }
        }

        public bool HasCorrelatedOwners
        {
            get { return this.correlatedOwners != null && this.correlatedOwners.Count > 0; }
        }

        public bool IsEmpty
        {
            get { return owners == null || owners.Count == 0; }
        }

        public IList<IDeclaration> ScopeOwners
        {
            // An empty list is returned as null; otherwise callers get a read-only wrapper.
            get
            {
                if (!HasScopeOwners)
                    return null;
                return this.scopeOwners.AsReadOnly();
            }
        }

        public IList<IDeclaration> CorrelatedOwners
        {
            get
            {
                if (!HasCorrelatedOwners)
                    return null;
                return this.correlatedOwners.AsReadOnly();
            }
        }

        public int GetOwnerLevel(IDeclaration owner)
        {
            int level = -1;
            // -1 means the declaration is not an owner; known owners report the lowest level they
            // were added with.
            if (this.IsEmpty || !owners.TryGetValue(owner, out level))
            {
                return -1;
            }
            return level;
        }

        public void Add(IDeclaration declaration, int level)
        {
            if (level == 0)
            {
                // The scope and correlated lists are appended on every call, so a declaration
                // added twice appears twice there, while the map keeps one entry.
                if (scopeOwners == null)
                {
                    scopeOwners = new List<IDeclaration>();
                }
                scopeOwners.Add(declaration);
            }
            else
            {
                AddCorrelatedOwner(declaration);
            }

            if (this.owners == null)
            {
                this.owners = new Dictionary<IDeclaration, int>();
            }
            int ownerLevel;
            // Only a lower level replaces a stored one: Add(x, 2) then Add(x, 0) leaves x at 0,
            // and the reverse order also leaves it at 0 while x sits in both lists.
            if (!this.owners.TryGetValue(declaration, out ownerLevel) || ownerLevel > level)
            {
                this.owners[declaration] = level;
            }
        }

        public void Add(IEnumerable<IDeclaration> declarations, int level)
        {
            foreach (IDeclaration declaration in declarations)
            {
                this.Add(declaration, level);
            }
        }

        public IList<IDeclaration> GetAllOwners()
        {
            var result = new List<IDeclaration>();
            if(this.owners != null)
            {
                result.AddRange(this.owners.Keys);    
            }            
            return result;
        }

        public IList<IDeclaration> GetOwnersForContext(ICodeContext context)
        {
            // Returns every owner when any exist and either the context carries the
            // CorrelatedLocalOwners flag or there is a level 0 owner; otherwise it returns null.
            if (!IsEmpty && (context != null && ZalbeLiaExtensionUtils.GetFlag(context, "CorrelatedLocalOwners") || HasScopeOwners))
                return GetAllOwners();
            return null;
        }

        public bool Contains(IDeclaration declaration)
        {
            bool result = false;
            if (!IsEmpty)
            {
                result = owners.ContainsKey(declaration);
                if (!result)
                {
                    // Failing a direct key match, a typed owner whose TypeDeclaration is the given
                    // declaration also counts.
                    foreach (var item in owners.Keys)
                    {
                        var td = item as ITypedDeclaration;
                        result = td != null && (td.TypeDeclaration == declaration);
                        if (result)
                            break;
                    }
                }
            }
            return result;
        }
        
        public virtual bool IsHidden(IDeclaration owner)
        {
            return false;
        }
        #endregion

        protected virtual void AddCorrelatedOwner(IDeclaration declaration)
        {
            if (correlatedOwners == null)
            {
                this.correlatedOwners = new List<IDeclaration>();
            }
            this.correlatedOwners.Add(declaration);
        }

        #region ICloneable

	    public virtual object Clone()
	    {
	        return new LocalOwners(this);
	    }

		#endregion
    }
}
