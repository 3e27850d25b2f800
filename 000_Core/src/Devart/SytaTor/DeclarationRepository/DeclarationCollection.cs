using System.Collections.Generic;
using System.Linq;
using Devart.Shell.Common;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The members of a composite declaration, kept in the order they were added and found by kind; LoadUpMask
    /// holds the kinds of members that the repository has still to load.
    /// </summary>
    public class DeclarationCollection : IDeclarationCollectionView
    {
        private readonly List<IDeclaration> members = new List<IDeclaration>();
        private readonly object syncRoot = new object();

        public DeclarationCollection()
        {
            LoadUpMask = DeclarationType.None;
        }

        public object SyncRoot
        {
            get { return syncRoot; }
        }

        public BitSet LoadUpMask { get; set; }

        public bool NeedLoadMembers
        {
            get { return LoadUpMask != null && !LoadUpMask.IsEmpty; }
        }

        public bool IsEmpty
        {
            get { return members.Count == 0; }
        }

        public void Add(IDeclaration member)
        {
            if (member != null)
                members.Add(member);
        }

        /// <summary>Adds members of one kind; that kind is loaded from now on.</summary>
        public void Add(BitSet type, IEnumerable<IDeclaration> newMembers)
        {
            foreach (IDeclaration member in newMembers)
                Add(member);
            if (type != null && LoadUpMask != null)
                LoadUpMask = new BitSetDifference(LoadUpMask, type).Result;
        }

        public void Clear()
        {
            members.Clear();
        }

        public IList<IDeclaration> GetAllMembers()
        {
            return members.ToList();
        }

        /// <summary>The members whose kind is exactly the given one.</summary>
        public IList<IDeclaration> GetMembersOfType(BitSet type)
        {
            return members.Where(m => m.Type == type).ToList();
        }

        /// <summary>The members whose kind shares a bit with the mask.</summary>
        public IList<IDeclaration> GetMembersByMask(BitSet mask)
        {
            return members.Where(m => m.Type != null && m.Type.Contains(mask)).ToList();
        }

        public int GetMembersCount(BitSet type)
        {
            return members.Count(m => m.Type == type);
        }

        public void RemoveMembersOfType(BitSet type)
        {
            members.RemoveAll(m => m.Type == type);
        }

        /// <summary>The members by kind, kinds in the order first met; a null mask takes all kinds.</summary>
        public IEnumerable<(BitSet, IEnumerable<IDeclaration>)> GroupByType(BitSet mask = null)
        {
            return members.Where(m => mask == null || (m.Type != null && m.Type.Contains(mask)))
                .GroupBy(m => m.Type)
                .Select(g => (g.Key, (IEnumerable<IDeclaration>)g.ToList()));
        }

        /// <summary>The bits of a mask less those of another.</summary>
        private class BitSetDifference : BitSet
        {
            public BitSetDifference(BitSet from, BitSet less)
                : base(Less(from, less))
            {
            }

            public BitSet Result
            {
                get { return IsEmpty ? DeclarationType.None : this; }
            }

            private static ulong[] Less(BitSet from, BitSet less)
            {
                int length = from.Bits.DefaultIfEmpty(-1).Max() / 64 + 1;
                ulong[] words = new ulong[length];
                foreach (int bit in from.Bits.Except(less.Bits))
                    words[bit / 64] |= 1UL << (bit % 64);
                return words;
            }
        }
    }
}
