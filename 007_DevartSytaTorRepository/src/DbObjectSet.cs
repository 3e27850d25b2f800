/*
 * Stores object models by UID and also in a list per object type, keeping both views in step on
 * add, remove, replace and clear. When a UID is already present, AddObject decides from the two
 * Location values: if both are set it throws, if only the new one is set the new model replaces
 * the stored one, and otherwise the stored model is kept and returned. The per-type lists serve
 * the type-filtered copy and lookup. FindObjects instead scans every value, matching name through
 * the converter, parent by UID and an optional type set.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor;

namespace Devart.SytaTor.Repository
{
    class DbObjectSet: Dictionary<string,IDbObjectModel>
    {
        private readonly ISchemaObjectNameConverter nameConverter;

        /// <summary>
        /// Lists keep insertion order. A list is created with the first object of its type and
        /// stays, possibly empty, until ClearAll.
        /// </summary>
        private Dictionary<DbObjectType, List<IDbObjectModel>> objectTable = new Dictionary<DbObjectType, List<IDbObjectModel>>();

        public DbObjectSet(ISchemaObjectNameConverter nameConverter)
        {
            this.nameConverter = nameConverter;
        }

        public IDbObjectModel AddObject(IDbObjectModel value)
        {
            // Non-null means the UID was already present. The returned model is either the stored
            // one or, after Replace, the new one, and nothing more is added.
            IDbObjectModel existing = CheckExisting(value);

            if (existing != null)
            {
                return existing;
            }

            List<IDbObjectModel> typedList = null;

            if (!objectTable.TryGetValue(value.Type, out typedList))
            {
                typedList = new List<IDbObjectModel>();
                objectTable.Add(value.Type, typedList);
            }

            typedList.Add(value);

            // Dictionary.Add would throw on a duplicate key, but CheckExisting has already handled
            // any UID that is present.
            Add(value.UID, value);

            return value;
        }

        public void Remove(string uid)
        {
            IDbObjectModel value = GetObject(uid);

            if (value != null)
            {
                List<IDbObjectModel> typedList = null;

                if (objectTable.TryGetValue(value.Type, out typedList))
                {
                    typedList.Remove(value);
                }

                base.Remove(uid);
            }
        }

        public void ClearAll()
        {
            objectTable.Clear();
            Clear();
        }

        /// <summary>
        /// Each whole per-type list goes to Add in one call. A null allowedTypes copies every type.
        /// </summary>
        public void CopyTo(IDbObjectModelCollection objects, DbObjectType allowedTypes=null)
        {
            foreach (var pair in objectTable)
            {
                if (allowedTypes == null || allowedTypes.Contains(pair.Key))
                {
                    objects.Add(pair.Value);
                }
            }
        }

        public IDbObjectModel GetObject(string uid)
        {
            IDbObjectModel existing = null;

            if (TryGetValue(uid, out existing))
                return existing;
            else
                return null;
        }

        /// <summary>
        /// The lists are returned by reference, so callers share this set's per-type lists.
        /// </summary>
        public IDictionary<DbObjectType, IList<IDbObjectModel>> GetObjects(DbObjectType types)
        {
            IDictionary<DbObjectType, IList<IDbObjectModel>> result = new Dictionary<DbObjectType, IList<IDbObjectModel>>();

            foreach (var pair in objectTable)
            {
                if (types.Contains(pair.Key))
                {
                    result.Add(pair.Key, pair.Value);
                }
            }
            return result;
        }

        /// <summary>
        /// A non-null list is appended to, so several searches can collect into one result. The
        /// converter's Compare returning 0 counts as a name match.
        /// </summary>
        public IList<IDbObjectModel> FindObjects(List<IDbObjectModel> list, string name, IDbObjectModel parent, Shell.Common.BitSet type = null)
        {
            if (list == null)
            {
                list = new List<IDbObjectModel>();
            }

            foreach (var item in Values)
            {
                bool isParentEq = IsParentEqual(item, parent);
                bool isTypeEq = type == null || type.Contains(item.Type);
                bool isNameEq = nameConverter.Compare(item.Name,name) == 0;

                if (isParentEq && isTypeEq && isNameEq)
                {
                    list.Add(item);
                }
            }

            return list;
        }

        private IDbObjectModel CheckExisting(IDbObjectModel model)
        {
            IDbObjectModel existing = null;

            // On a miss TryGetValue leaves existing null, which tells AddObject to insert the
            // model.
            if (!TryGetValue(model.UID, out existing))
            {
                return existing;
            }
            else
            {

                // Example: if the stored model has no Location and the new one has one, the new
                // model replaces it in both views. If the stored model has a Location and the new
                // one has none, the stored model is kept, and the same happens when neither has
                // one.
                if (existing.Location != null && model.Location != null)
                {
                    throw new ObjectAlreadyExistsException(model, existing);
                }
                else if (existing.Location == null && model.Location != null)
                {
                    return Replace(model);
                }
                else
                    return existing;
            }
        }

        private bool IsParentEqual(IDbObjectModel model, IDbObjectModel parent)
        {
            // A model with no resolved parent matches only a null parent. A null parent also
            // matches a model whose parent is a Server with a null or empty name. Otherwise
            // parents are compared by UID.
            IDbObjectModel modelParent = model.Parent != null ? model.Parent.Object : null;
            if ((modelParent == null))
            {
                return (parent == null);
            }
            else
            {
                return (parent == null && modelParent.Type == DbObjectType.Server
                        && string.IsNullOrEmpty(modelParent.Name)) || (parent != null && modelParent.UID == parent.UID);
            }
        }

        private IDbObjectModel Replace(IDbObjectModel value)
        {
            // The UID is already a key here, so the indexer overwrites the stored model.
            this[value.UID] = value;

            List<IDbObjectModel> typedList = null;
            objectTable.TryGetValue(value.Type, out typedList);
            int index = 0;
            // The matching entry is overwritten in place so list order is kept. If no entry with
            // this UID is in the list for the new model's type, the model is appended instead.
            for (index = 0; index < typedList.Count; index++)
            {
                if (typedList[index].UID == value.UID)
                {
                    break;
                }
            }

            if (index < typedList.Count)
            {
                typedList[index] = value;
            }
            else
            {
                typedList.Add(value);
            }

            return value;
        }

    }
}
