/*
 * Keeps a named, ordered list of reserved words together with a hash lookup of their normalized
 * text, lowercased unless the set is case-sensitive, so ContainsWord is a key test instead of a
 * list scan. The lookup is rebuilt whenever case sensitivity changes. Index ties the set to a
 * state looked up in its scheme.
 */
using System;
using System.Collections;

namespace VelneNo.Syntax
{
	internal class ReswordSet : WordSetBase
	{
		private SyntaxState _state;
		private ArrayList _words;
		private Hashtable _texthashTable;
		private ISyntaxScheme _scheme;
		private ReswordSetList _reswordSets;
		private bool _caseSensitive = false;
		private int _index = -1;
		private string _name = string.Empty;

		public ReswordSet() : base()
		{
			_words = new ArrayList(); 
			_texthashTable = new Hashtable();
		}
		
		public ReswordSet(ISyntaxScheme scheme,
			ReswordSetList reswordSets, 
			bool caseSensitive) : this()
		{
			_scheme = scheme;
			_reswordSets = reswordSets;
			_caseSensitive = caseSensitive;
		}

		protected internal void Initialize(ISyntaxScheme scheme,
			ReswordSetList reswordSets,
			bool caseSensitive)
		{
			_scheme = scheme;
			_reswordSets = reswordSets;
			CaseSensitive = caseSensitive;
			// Reassigning the stored index resolves the state again from the new scheme when the
			// index is zero or more.
			Index = _index;
		}
	
		protected internal void RebuildLookup()
		{
			_texthashTable.Clear();
			foreach (string s in _words)
			{
				string text = _caseSensitive ? s : s.ToLower();
				if (!_texthashTable.Contains(text))
				{
					_texthashTable.Add(text, text);
				}
			}
		}

		/// <summary>
		/// Duplicates are kept in the word list but stored once in the lookup; the returned value
		/// is the new word's list position.
		/// </summary>
		public int AddWord(string word)
		{
			_words.Add(word);
			string text = _caseSensitive ? word : word.ToLower();
			if (!_texthashTable.Contains(text))
			{
				_texthashTable.Add(text, text);
			}
			return _words.Count - 1;
		}

		public void ClearWords()
		{
			_words.Clear();
			_texthashTable.Clear();
		}

		public bool ContainsWord(string word)
		{
			return _texthashTable.Contains(_caseSensitive ? word : word.ToLower());
		}

		public bool CaseSensitive
		{
			get
			{
				return _caseSensitive;
			}
			set
			{
				if( _caseSensitive != value)
				{
					_caseSensitive = value;
					RebuildLookup();
				}
			}
		}
		
		public SyntaxState State
		{
			get
			{
				return _state;
			}
			set
			{
				_state = value;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		public int Position
		{
			get
			{
				if (_reswordSets == null)
					return -1;
				return _reswordSets.IndexOf(this);
			}
		}
		
		public int Index
		{
			get
			{
				// Once a state is resolved, its own index wins over the stored one.
				if( _state == null)
					return _index;
				return _state.Index;
			}
			set
			{
				_index = value;
				// The scheme must be a SyntaxScheme here, or the cast throws.
				if( (_scheme != null) && (value >= 0) )
					_state = ((SyntaxScheme)_scheme).GetState(value);
			}
		}

		public string[] Words
		{
			get
			{
				// Returns a copy, so changes to the array do not reach the set.
				string[] array = new string[_words.Count];
				_words.CopyTo(array);
				return array;
			}
			set
			{
				ClearWords();
				foreach(string s in value)
				{
					AddWord(s);
				}
			}
		}
	}
}
