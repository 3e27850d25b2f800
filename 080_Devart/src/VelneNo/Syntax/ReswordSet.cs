/*
 * Keeps a named set of reserved words for one entry of a scheme. It holds an insertion-ordered
 * list of the words as given and a hash for fast membership checks. Case sensitivity decides the
 * hash keys: when it is off, keys are lowercased. Changing the flag rebuilds the hash from the
 * list. Position is stored as a number and resolved to an entry through the scheme whenever a
 * scheme is present.
 */
using System;
using System.Collections;

namespace VelneNo.Syntax
{
    internal partial class ReswordSet : IFolder
    {
        #region Fields

        private IEntry block;
        /// <summary>
        /// Holds the words exactly as given, duplicates included. Words reads from this list.
        /// </summary>
        private ArrayList reswordsList;
        /// <summary>
        /// Holds the normalized words used for lookups. Key and value are the same string.
        /// </summary>
        private Hashtable reswordsHash;
        private IScheme scheme;
        private ILineCollection owner;
        private bool caseSensitive;
        private int position = -1;
        private string name = String.Empty;

        #endregion Fields

		#region Constructors

        public ReswordSet()
		{
            reswordsList = new ArrayList();
            reswordsHash = new Hashtable();
        }

        public ReswordSet(IScheme scheme, ILineCollection owner, bool caseSensitive) : this()
        {
            this.scheme = scheme;
            this.owner = owner;
            this.caseSensitive = caseSensitive;
        }

        #endregion Constructors

        #region Build

        protected internal void Attach(IScheme scheme, ILineCollection owner, bool caseSensitive)
        {
            this.scheme = scheme;
            this.owner = owner;
            // Setting the flag through the property rebuilds the lookup if it changed. Reassigning
            // Position then resolves the stored number against the new scheme.
            CaseSensitive = caseSensitive;
            Position = this.position;
        }

        protected internal void RebuildLookup()
        {
            reswordsHash.Clear();
            foreach (string resword in reswordsList)
            {
                // In case-insensitive mode, "If" and "if" collapse into one key, while the list
                // keeps both.
                string name = this.caseSensitive ? resword : resword.ToLower();
                if (!reswordsHash.Contains(name))
                    reswordsHash.Add(name, name);
            }
        }

        #endregion Build

        #region Access Methods

        /// <summary>
        /// Returns the new word's index in the list, which counts duplicates. For example, adding
        /// "Select" while case-insensitive stores "Select" in the list and "select" in the hash.
        /// </summary>
        public int AddWord(string resword)
        {
            reswordsList.Add(resword);
            string name = this.caseSensitive ? resword : resword.ToLower();
            if (!reswordsHash.Contains(name))
                reswordsHash.Add(name,name);
            return reswordsList.Count - 1;
        }

        public void ClearWords()
        {
            reswordsList.Clear();
            reswordsHash.Clear();
        }

        public bool ContainsWord(string resword)
        {
            // The query is normalized the same way, so "SELECT" matches "Select" only when case
            // sensitivity is off.
            return reswordsHash.Contains(this.caseSensitive?resword:resword.ToLower());
        }

        #endregion Access Methods

        #region Object Model

        public bool CaseSensitive
        {
            get
            {
                return this.caseSensitive;
            }
            set
            {
                // The lookup is rebuilt only on an actual change. Setting the same value costs
                // nothing.
                if (caseSensitive != value)
                {
                    this.caseSensitive = value;
                    RebuildLookup();
                }
            }
        }

        public IEntry Block
        {
            get { return this.block; }
            set { this.block = value; }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Returns -1 when the set has no owner collection.
        /// </summary>
        public int OwnerIndex
        {
            get
            {
                if (this.owner == null)
                    return -1;
                return this.owner.IndexOf(this);
            }
        }

        public int Position
        {
            // A resolved entry's own Index wins over the stored number.
            get
            {
                if (this.block == null)
                    return this.position;
                return this.block.Index;
            }
            set
            {
                this.position = value;

                // Negative values, or a missing scheme, store only the number and leave the
                // resolved entry unchanged.
                if ((this.scheme != null) && (value >= 0))
                    this.block = ((Language)this.scheme).GetToken(value);
            }
        }

        public string[] Words
        {
            get 
            {
                string[] reswords = new string[reswordsList.Count];
                reswordsList.CopyTo(reswords);
                return reswords; 
            }
            set
            {
                // Goes through AddWord, so the hash is rebuilt using the current case rule.
                ClearWords();
                foreach (string str in value)
                    AddWord(str);
            }
        }

        #endregion Object Model
    }
}
