using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell.Common;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>The current default owner of each kind (database, schema); names compare without case.</summary>
    public class DefaultNameMap : IDefaultNameMap
    {
        private readonly List<KeyValuePair<BitSet, string>> owners = new List<KeyValuePair<BitSet, string>>();

        public DefaultNameMap()
        {
        }

        /// <summary>A map holding a copy of the given owners.</summary>
        public DefaultNameMap(IEnumerable<KeyValuePair<BitSet, string>> owners)
        {
            this.owners.AddRange(owners);
        }

        /// <summary>The current owner of the kind; setting null removes it.</summary>
        public string this[BitSet type]
        {
            get { return GetCurrentOwner(type); }
            set { SetCurrentOwner(type, value); }
        }

        public string GetCurrentOwner(BitSet type)
        {
            return owners.Where(o => o.Key == type).Select(o => o.Value).FirstOrDefault();
        }

        public void SetCurrentOwner(BitSet type, string name)
        {
            owners.RemoveAll(o => o.Key == type);
            if (name != null)
                owners.Add(new KeyValuePair<BitSet, string>(type, name));
        }

        public IEnumerable<KeyValuePair<BitSet, string>> GetCurrentOwners()
        {
            return owners.ToList();
        }

        public bool IsDefaultOwner(BitSet type, string name)
        {
            string current = GetCurrentOwner(type);
            return current != null && string.Equals(current, name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
