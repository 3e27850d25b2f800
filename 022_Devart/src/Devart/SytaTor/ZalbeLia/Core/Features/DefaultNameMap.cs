/*
 * Resolves the name converter once from the container, and every owner comparison here goes
 * through it with ValidateOptions.None, so duplicates and matches follow its rules rather than
 * plain string equality. Each BitSet type maps to at most one current owner and a list of further
 * default owners. Lookups check the current owner first, then the defaults. Clone gives an
 * independent copy of both maps that shares only the converter.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Features
{
	internal class DefaultNameMap : IDefaultNameMap, ICloneable
	{
		readonly ISchemaObjectNameConverter _nameConverter;
		readonly SortedList<BitSet, string> _currentOwners;
		/// <summary>
		/// Stays null until the first Add, so every reader checks for null before looking up a
		/// type.
		/// </summary>
		SortedList<BitSet, List<string>> _defaultOwners;

		public DefaultNameMap(IIocContainer iocContainer)
		{
			_currentOwners = new SortedList<BitSet, string>(2);
			_nameConverter = iocContainer.Resolve<ISchemaObjectNameConverter>();
		}

		private DefaultNameMap(DefaultNameMap oldNameMap)
		{
			// Each default-owner list is copied too, so Add on a clone leaves the source unchanged.
			_currentOwners = new SortedList<BitSet, string>(oldNameMap._currentOwners);
			if (oldNameMap._defaultOwners != null)
			{
				_defaultOwners = new SortedList<BitSet, List<string>>(oldNameMap._defaultOwners);
				foreach (var pair in oldNameMap._defaultOwners)
					_defaultOwners[pair.Key] = new List<string>(pair.Value);
			}

			if (oldNameMap._nameConverter != null)
				this._nameConverter = oldNameMap._nameConverter;
		}

		public void Add(BitSet type, string owner)
		{
			if (_defaultOwners == null)
				_defaultOwners = new SortedList<BitSet, List<string>>(2);

			List<string> defaultName;
			if (!_defaultOwners.TryGetValue(type, out defaultName))
			{
				defaultName = new List<string>();
				_defaultOwners.Add(type, defaultName);
			}
			else
			{
				// A name the converter judges equal to one already listed is dropped, so the first
				// spelling added is the one kept.
				bool isExist = defaultName.Exists(n => _nameConverter.Compare(n, owner, ValidateOptions.None) == 0);

				if (isExist)
					return;
			}
			defaultName.Add(owner);
		}

		public string GetCurrentOwner(BitSet type)
		{
			string currentName;
			if (!_currentOwners.TryGetValue(type, out currentName))
				return null;
			return currentName;
		}

		public IEnumerable<KeyValuePair<BitSet, string>> GetCurrentOwners()
		{
			foreach (KeyValuePair<BitSet, string> pair in this._currentOwners)
			{
				yield return new KeyValuePair<BitSet, string>(pair.Key, pair.Value);
			}
		}

		public IEnumerable<string> GetDefaultOwners(BitSet type)
		{
			string currentName;
			// Add never checks the current owner, so the same name can be yielded twice, once as
			// current and once as a default.
			if (_currentOwners.TryGetValue(type, out currentName))
				yield return currentName;

			List<string> defaultName;
			if (_defaultOwners != null && this._defaultOwners.TryGetValue(type, out defaultName))
			{
				foreach (string name in defaultName)
					yield return name;
			}
		}

		public bool IsDefaultOwner(BitSet type, string owner)
		{
			string currentName;
			if (_currentOwners.TryGetValue(type, out currentName) && 0 == _nameConverter.Compare(owner, currentName, ValidateOptions.None))
				return true;

			List<string> defaultName = null;
			if (_defaultOwners != null)
				_defaultOwners.TryGetValue(type, out defaultName);

			return null != defaultName && defaultName.Exists(n => _nameConverter.Compare(n, owner, ValidateOptions.None) == 0);
		}

		public void SetCurrentOwner(BitSet type, string owner)
		{
			// Null or empty owners are ignored, which leaves any earlier current owner for that
			// type in place.
			if (!string.IsNullOrEmpty(owner))
				_currentOwners[type] = owner;
		}

		public void SetCurrentOwner(BitSet type, Func<string> ownerFactory)
		{
			// Unlike the string overload, the factory result is stored without an empty check.
			_currentOwners[type] = ownerFactory();
		}

		public object Clone()
		{
			return new DefaultNameMap(this);
		}
	}
}
