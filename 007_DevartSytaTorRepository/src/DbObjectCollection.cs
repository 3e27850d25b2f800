/*
 * Keeps database object models indexed by UID, plus a per-type list of the same objects so that
 * callers can pull whole categories at once. AddObject and RemoveObject update both indexes
 * together, and ClearAll empties both; other changes made directly through the inherited
 * dictionary methods would leave the type lists out of step. When an added UID is already present,
 * the Location of each object decides the outcome: keep the existing one, replace it, or throw.
 * The lookup methods filter by type set, by parent and by name, using the injected name converter
 * for name comparison.
 */
using System;
using System.Collections.Generic;

namespace Devart.SytaTor.Repository
{
    internal class DbObjectCollection : Dictionary<string, Devart.SytaTor.IDbObjectModel>
    {
        /// <summary>
        /// Supplies the name comparison rules for FindByName and FindFirstByName.
        /// </summary>
        private readonly Devart.SytaTor.ISchemaObjectNameConverter nameConverter;

        /// <summary>
        /// Secondary index over the same objects as the base dictionary, grouped by object type;
        /// lists are created on first use.
        /// </summary>
        private Dictionary<Devart.SytaTor.DbObjectType, List<Devart.SytaTor.IDbObjectModel>> objectsByType = new Dictionary<Devart.SytaTor.DbObjectType, List<Devart.SytaTor.IDbObjectModel>>();

        public DbObjectCollection(Devart.SytaTor.ISchemaObjectNameConverter converter)
        {
            nameConverter = converter;
        }

        /// <summary>
        /// Returns the object that ends up stored, which may be the earlier object with the same
        /// UID instead of the argument, so callers should use the return value.
        /// </summary>
        public Devart.SytaTor.IDbObjectModel AddObject(Devart.SytaTor.IDbObjectModel obj)
        {
            Devart.SytaTor.IDbObjectModel existing = FindExisting(obj);
            if (existing != null)
            {
                return existing;
            }
            List<Devart.SytaTor.IDbObjectModel> list = null;
            if (!objectsByType.TryGetValue(obj.Type, out list))
            {
                list = new List<Devart.SytaTor.IDbObjectModel>();
                objectsByType.Add(obj.Type, list);
            }
            list.Add(obj);
            Add(obj.UID, obj);
            return obj;
        }

        /// <summary>
        /// An unknown UID is ignored.
        /// </summary>
        public void RemoveObject(string uid)
        {
            Devart.SytaTor.IDbObjectModel obj = FindByUid(uid);
            if (obj != null)
            {
                List<Devart.SytaTor.IDbObjectModel> list;
                if (objectsByType.TryGetValue(obj.Type, out list))
                {
                    list.Remove(obj);
                }
                Remove(uid);
            }
        }

        public void ClearAll()
        {
            objectsByType.Clear();
            Clear();
        }

        /// <summary>
        /// A null filter copies every type group; otherwise only the groups whose type the filter
        /// contains are added.
        /// </summary>
        public void FillCollection(Devart.SytaTor.IDbObjectModelCollection target, Devart.SytaTor.DbObjectType types = null)
        {
            foreach (KeyValuePair<Devart.SytaTor.DbObjectType, List<Devart.SytaTor.IDbObjectModel>> pair in objectsByType)
            {
                if (types == null || types.Contains(pair.Key))
                {
                    target.Add(pair.Value);
                }
            }
        }

        public Devart.SytaTor.IDbObjectModel FindByUid(string uid)
        {
            Devart.SytaTor.IDbObjectModel obj;

            if (!TryGetValue(uid, out obj))
            {
                return null;
            }


            return obj;
        }

        /// <summary>
        /// The returned dictionary shares the internal list instances, so later adds and removals
        /// show through it. Unlike FillCollection, a type filter is required here.
        /// </summary>
        public IDictionary<Devart.SytaTor.DbObjectType, IList<Devart.SytaTor.IDbObjectModel>> GetObjectsByType(Devart.SytaTor.DbObjectType types)
        {
            IDictionary<Devart.SytaTor.DbObjectType, IList<Devart.SytaTor.IDbObjectModel>> result = new Dictionary<Devart.SytaTor.DbObjectType, IList<Devart.SytaTor.IDbObjectModel>>();
            foreach (KeyValuePair<Devart.SytaTor.DbObjectType, List<Devart.SytaTor.IDbObjectModel>> pair in objectsByType)
            {
                if (types.Contains(pair.Key))
                {
                    result.Add(pair.Key, pair.Value);
                }
            }
            return result;
        }

        /// <summary>
        /// Appends matches to the caller's list when one is given, so repeated calls can accumulate
        /// results. An object matches when it passes HasParent, the optional type set and a name
        /// comparison.
        /// </summary>
        public IList<Devart.SytaTor.IDbObjectModel> FindByName(List<Devart.SytaTor.IDbObjectModel> result, string name, Devart.SytaTor.IDbObjectModel parent, Devart.Shell.Common.BitSet types = null)
        {
            if (result == null)
            {
                result = new List<Devart.SytaTor.IDbObjectModel>();
            }
            foreach (Devart.SytaTor.IDbObjectModel obj in Values)
            {
                if (HasParent(obj, parent) && (types == null || types.Contains(obj.Type)) && nameConverter.Compare(obj.Name, name, true) == 0)
                {
                    result.Add(obj);
                }
            }
            return result;
        }

        /// <summary>
        /// Ignores parents and returns the first match in dictionary enumeration order, or null.
        /// </summary>
        public Devart.SytaTor.IDbObjectModel FindFirstByName(string name, Devart.Shell.Common.BitSet types = null)
        {
            foreach (Devart.SytaTor.IDbObjectModel obj in Values)
            {
                if ((types == null || types.Contains(obj.Type)) && nameConverter.CompareUnquoted(obj.Name, name) == 0)
                {
                    return obj;
                }
            }
            return null;
        }

        private Devart.SytaTor.IDbObjectModel FindExisting(Devart.SytaTor.IDbObjectModel obj)
        {
            Devart.SytaTor.IDbObjectModel existing = null;
            // When the UID is absent, TryGetValue leaves existing null, and that null tells
            // AddObject to insert.
            if (!TryGetValue(obj.UID, out existing))
            {
                return existing;
            }
            // Two located objects with one UID conflict. A located object replaces an unlocated
            // one. In every other case the stored object is kept.
            if (existing.Location != null && obj.Location != null)
            {
                throw new Devart.SytaTor.Repository.ObjectAlreadyExistsException(obj, existing);
            }
            if (existing.Location == null && obj.Location != null)
            {
                return ReplaceObject(obj);
            }
            return existing;
        }

        private bool HasParent(Devart.SytaTor.IDbObjectModel obj, Devart.SytaTor.IDbObjectModel parent)
        {
            // With no parent requested, objects directly under an unnamed Server also count as
            // top-level. For example, parent null matches an object whose parent is a Server named
            // "" but not one named "srv1".
            Devart.SytaTor.IDbObjectModel actualParent = ((obj.Parent != null) ? obj.Parent.Object : null);
            if (actualParent == null)
            {
                return parent == null;
            }
            return (parent == null && actualParent.Type == Devart.SytaTor.DbObjectType.Server && string.IsNullOrEmpty(actualParent.Name)) || (parent != null && actualParent.UID == parent.UID);
        }

        /// <summary>
        /// Overwrites the dictionary entry, then swaps the matching UID in the type list in place,
        /// appending it if that UID is not found.
        /// </summary>
        private Devart.SytaTor.IDbObjectModel ReplaceObject(Devart.SytaTor.IDbObjectModel obj)
        {
            base[obj.UID] = obj;
            List<Devart.SytaTor.IDbObjectModel> list = null;
            objectsByType.TryGetValue(obj.Type, out list);
            int index;
            for (index = 0; index < list.Count && list[index].UID != obj.UID; index++)
            {
            }
            if (index < list.Count)
            {
                list[index] = obj;
            }
            else
            {
                list.Add(obj);
            }
            return obj;
        }
    }
}
