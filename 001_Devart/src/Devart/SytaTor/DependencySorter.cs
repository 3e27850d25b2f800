/*
 * Orders dependency-sort providers group by group. Groups that need internal ordering have their
 * objects wrapped in entries, linked by the subclass's BuildDependencies and ordered by MakeSort;
 * other groups keep their input order. When a cycle stops the ordering, the remaining tables are
 * emitted as clones stripped of foreign keys. The alter text computed between each original entity
 * and its stripped table is kept as appendices. Subclasses supply the object id and the dependency
 * links, and the appendix maps are rebuilt on every SortByDependencies call.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Wizards;


namespace Devart.SytaTor
{
	public abstract class DependencySorter : IDependencySorter
	{
		protected IOptionGroup options;

		/// <summary>
		/// For each provider, the alter-text objects produced when a cycle was broken; only the
		/// last stripped table of such a batch is a key.
		/// </summary>
		Dictionary<IDependencySortProvider, IList<IObjectInfo>> appendices;
		/// <summary>
		/// Reverse map from each appendix object to the stripped clone it was made for.
		/// </summary>
		Dictionary<IObjectInfo, IDependencySortProvider> appendixOwners;

		/// <summary>
		/// Sets the output order: SortByDependencies emits types in this list's order, and an input
		/// type named by no group is not returned at all.
		/// </summary>
		protected List<SortGroup> sortGroups = new List<SortGroup>();

		protected DependencySorter(IOptionGroup options)
		{
			this.options = options;
			this.appendices = new Dictionary<IDependencySortProvider, IList<IObjectInfo>>();
			this.appendixOwners = new Dictionary<IObjectInfo, IDependencySortProvider>();
		}

		public IDictionary<IDependencySortProvider, IList<IObjectInfo>> Appendices
		{
			get
			{
				return appendices;
			}
		}

		public IDictionary<IObjectInfo, IDependencySortProvider> AppendixOwners
		{
			get
			{
				return appendixOwners;
			}
		}

		public IOptionGroup Options
		{
			get
			{
				return options;
			}
			set
			{
				options = value;
			}
		}

		public abstract IDbDeclarationRepository Repository { get; set; }

		#region Sorting
		public virtual List<IDependencySortProvider> SortByDependencies(IDictionary<string, IList<IDependencySortProvider>> objectsByTypes)
		{
			appendices.Clear();
			this.appendixOwners.Clear();
			Dictionary<string, IDictionary<string, DependencySortEntry>> objecstByTypes = new Dictionary<string, IDictionary<string, DependencySortEntry>>();
			List<IDependencySortProvider> sortedObjects = new List<IDependencySortProvider>();
			foreach (SortGroup group in sortGroups)
			{
				if (group.NeedInternalSort && objectsByTypes.ContainsKey(group.Name))
				{
					objecstByTypes[group.Name] = new Dictionary<string, DependencySortEntry>();
				}
			}
			string type;
			foreach (KeyValuePair<string, IList<IDependencySortProvider>> pair in objectsByTypes)
			{
				type = pair.Key;
				if (objecstByTypes.ContainsKey(type))
				{
					foreach (IDependencySortProvider t in objectsByTypes[type])
					{
						// Objects without a sort entity skip ordering and land at the front of the
						// result, ahead of every group.
						if (t.SortEntity == null)
						{
							sortedObjects.Add(t);
						}
						else
						{
							// Dictionary.Add throws if two objects of one type share an id.
							objecstByTypes[type].Add(this.GetObjectId(t), new DependencySortEntry(t));
						}
					}
					this.BuildDependencies(objecstByTypes[type].Values);
				}
			}
			foreach (SortGroup group in sortGroups)
			{
				if (objectsByTypes.ContainsKey(group.Name))
				{
					if (group.NeedInternalSort)
						sortedObjects.AddRange(this.MakeSort(objecstByTypes[group.Name]));
					else
						sortedObjects.AddRange(objectsByTypes[group.Name]);
				}				
			}
			return sortedObjects;
		}

		IList<IDependencySortProvider> MakeSort(IDictionary<string, DependencySortEntry> objects)
		{
			List<IDependencySortProvider> orderedObjects = new List<IDependencySortProvider>();
			SortedList<string, IDependencySortProvider> foundObjects = new SortedList<string, IDependencySortProvider>();

			while (orderedObjects.Count < objects.Count)
			{
				bool foundAll = false;

				foreach (DependencySortEntry e in objects.Values)
				{
					if (!e.Processed)
					{
						bool isFound = true;
						foreach (string r in e.References)
						{
							// References to ids outside this group are ignored; only unprocessed
							// members of the group hold an entry back.
							if (objects.ContainsKey(r) && !objects[r].Processed)
								isFound = false;
						}
						if (isFound)
						{
							foundObjects.Add(this.GetObjectId(e.SortProvider), e.SortProvider);
							foundAll = true;
						}
					}
				}

				// Entries are marked processed only after the pass, so an entry whose dependency
				// was found in the same pass waits for the next one. Each pass is emitted in id
				// order through the SortedList. Example: A references B and B references nothing,
				// so pass one emits B and pass two emits A.
				orderedObjects.AddRange(foundObjects.Values);
				foreach (string key in foundObjects.Keys)
				{
					objects[key].Processed = true;
				}
				foundObjects.Clear();

				// A pass with no progress means the rest depend on each other; they are handed
				// over once and the loop ends.
				if (!foundAll)
				{
					List<IDependencySortProvider> badSortObject = new List<IDependencySortProvider>();
					foreach (DependencySortEntry e in objects.Values)
					{
						if (!e.Processed)
						{
							badSortObject.Add(e.SortProvider);
						}
					}
					orderedObjects.AddRange(this.SortBadDependencies(badSortObject));
					break;
				}
			}
			
			return orderedObjects;
		}

		#region HandleBadDependency
		IList<IDependencySortProvider> SortBadDependencies(IList<IDependencySortProvider> objects)
		{
			List<IDependencySortProvider> result = new List<IDependencySortProvider>();
			List<IObjectInfo> appendixes = new List<IObjectInfo>();
			foreach (IDependencySortProvider t in objects)
			{
				IDependencySortProvider nobles = (t as ICloneable).Clone() as IDependencySortProvider;
				IDbObject nobilis = t.SortEntity;
				// Entries whose entity is not a DbTable are dropped from the result and get no
				// appendix.
				DbTable table = nobles.SortEntity as DbTable;
				if (table != null)
				{
					// i advances only when nothing was removed, so adjacent foreign keys are not
					// skipped.
					for (int i = 0; i < table.Constraints.Count; )
					{
						if (table.Constraints[i] is DbForeignKey)
						{
							table.Constraints.RemoveAt(i);
						}
						else
						{
							i++;
						}
					}

					string text = nobilis.GetAlterText(table, options);
					result.Add(nobles);
					IObjectInfo oi = new ObjectInfo(nobilis.Owner, nobilis.ObjectType, nobilis.SchemaName, nobilis.Name, text);
					appendixes.Add(oi);
					this.appendixOwners[oi] = nobles;
				}
			}
			if (result.Count > 0)
			{
				// All appendices of this batch hang on the last stripped table.
				this.appendices.Add(result[result.Count - 1], appendixes);
			}
			return result;
		}
		#endregion
		#endregion
			
		protected abstract string GetObjectId(IDependencySortProvider sortableObject);

		protected abstract void BuildDependencies(ICollection<DependencySortEntry> objects);
	}
}
