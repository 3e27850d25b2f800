/*
 * Holds a named lexer rule body together with the line and column where it is entered, with a copy
 * constructor for duplicating rules.
 */
namespace Devart.SytaTor.LanguageService.Profiles.Serialize
{
	class LexerRule
	{
		private string _name;
		private string _body;
		private int _entryLine;
		private int _entryColumn;

		public LexerRule(string name, string body, int entryLine, int entryColumn)
		{
			_name		= name;
			_body		= body;
			_entryLine	= entryLine;
			// A zero column defaults to just past the name: for "expr" it becomes 5.
			_entryColumn= (entryColumn == 0) ? name.Length + 1 : entryColumn;
		}

		public LexerRule(LexerRule original)
		{
			_name		= original._name;
			_body		= original._body;
			_entryLine	= original._entryLine;
			_entryColumn = original._entryColumn;
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public string Body
		{
			get
			{
				return _body;
			}
			set
			{
				_body = value;
			}
		}

		public int EntryLine
		{
			get
			{
				return _entryLine;
			}
			set
			{
				_entryLine = value;
			}
		}

		public int EntryColumn
		{
			get
			{
				return _entryColumn;
			}
		}

		/// <summary>
		/// The setter is the getter's inverse: with EntryColumn 5, setting 3 makes EntryLine 9, and
		/// reading gives 9 - 5 - 1 = 3.
		/// </summary>
		public int ShiftColumn
		{
			get
			{
				return _entryLine - _entryColumn - 1;
			}
			set
			{
				_entryLine = value + _entryColumn + 1;
			}
		}
	}
}
