using System;

namespace Devart.SytaTor.TextComparer
{
	/// <summary>
	/// Represents an object that is used to read the text line by line.
	/// </summary>
	public class LineReader : IDisposable
	{
		/// <summary>
		/// Text to be read.
		/// </summary>
		private string text;

		/// <summary>
		/// Number of current position.
		/// </summary>
		private int currentPos;

		/// <summary>
		/// Length of the text.
		/// </summary>
		private int textLength;

		#region constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="LineReader"/> class.
		/// </summary>
		public LineReader(string text)
		{
			this.text = text;
			this.textLength = text.Length;
		}

		#endregion

		#region methods

		/// <summary>
		/// Reads the next line of characters from the text.
		/// </summary>
		public string ReadLine()
		{
			// At the end, a text that is empty or ends in a line break yields one final empty
			// line. Moving past the end makes the next call return null, so "a\n" gives "a", "",
			// then null.
			if (currentPos == textLength)
			{
				if (textLength == 0 
					|| text[textLength - 1] == '\n' || text[textLength - 1] == '\r')
				{
					currentPos++;
					return String.Empty;
				}
			}
			if (currentPos >= textLength)
			{
				return null;
			}

			int startPos = currentPos;
			int skip = 0;

			int pos = currentPos;
			while (pos < textLength)
			{
				if (text[pos] == '\n')
				{
					skip = 1;
					break;
				}
				// A lone \r ends a line, and \r\n is consumed as one break.
				if (text[pos] == '\r')
				{
					if (pos < textLength - 1 && text[pos + 1] == '\n')
					{
						skip = 2;
						break;
					}
					skip = 1;
					break;
				}
				pos++;
			}

			string line = text.Substring(startPos, pos - startPos);
			currentPos = pos + skip;

			return line;
		}
 
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Performs application-defined tasks associated with freeing,
		/// releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			this.text = null;
		}

		#endregion
	}
}
