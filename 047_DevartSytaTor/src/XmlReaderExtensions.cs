using System;
using System.Xml;

namespace Devart.SytaTor
{
	/// <summary>
	/// Provides methods, extending the <see cref="XmlReader"/> class.
	/// </summary>
	public static class XmlReaderExtensions
	{
		/// <summary>
		/// Reads the data in the stream until encounters a start element node of name of the given one. 
		/// </summary>
		/// <param name="self">The <see cref="XmlReader"/> instance.</param>
		/// <param name="toNext">The name of the start element node to read to.</param>
		public static bool Read(this XmlReader self, string toNext)
		{
			// Checks the current node before advancing, so a reader already on an element is not
			// moved.
			do
			{
				// Stops at the first element of any name. It returns false there instead of
				// skipping ahead to a later match.
				if (self.NodeType == XmlNodeType.Element)
					return self.Name == toNext;
			} while (self.Read());
			// False here means the stream ended before any element was found.
			return false;
		}

		/// <summary>
		/// Reads the data in the stream until encounters a start element node of name of the given one. 
		/// </summary>
		/// <param name="self">The <see cref="XmlReader"/> instance.</param>
		/// <param name="toNext">The name of the start element node to read to.</param>
		/// <param name="orThrow">The exception message to throw when it encounters the end of the stream</param>
		public static bool Read(this XmlReader self, string toNext, string orThrow)
		{
			// Same walk as Read(toNext), but running out of input throws instead.
			do
			{
				if (self.NodeType == XmlNodeType.Element)
					return self.Name == toNext;
			} while (self.Read());
			// Only the end of the stream throws; a different element name still returns false.
			throw new ArgumentException(orThrow);
		}

		/// <summary>
		/// Reads the data in the stream until encounters a start element node of name of the given one and then return it value.
		/// </summary>
		/// <param name="self">The <see cref="XmlReader"/> instance.</param>
		/// <param name="ofNext">The name of the start element node to read to.</param>
		/// <returns>The value of the encountered element.</returns>
		public static string ReadValue(this XmlReader self, string ofNext)
		{
			// A different element name returns false, and that result throws here.
			if (!self.Read(ofNext, "Expected to find <" + ofNext + "> element."))
				throw new ArgumentException("Expected to find <" + ofNext + "> element.");
			// Moves onto the element's text node.
			self.Read();
			// Assumes simple content; an empty element makes this the value of whatever node
			// follows.
			string result = self.Value;
			self.Read();
			// The two reads step over the text node and the end tag, leaving the reader after the
			// element.
			self.Read();
			return result;
		}
	}
}
