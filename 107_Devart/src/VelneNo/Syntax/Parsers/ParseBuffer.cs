/*
 * Pairs a text string with an item list that is created at construction and returned by reference,
 * so callers fill and read the same list.
 */
using System.Collections;

namespace VelneNo.Syntax.Parsers
{
    internal class ParseBuffer
    {
        private string text;

        private ArrayList items;

        public ParseBuffer()
        {
            items = new ArrayList();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the item list exists for both constructors.
        /// </summary>
        public ParseBuffer(string text)
            : this()
        {
            this.text = text;
        }

        public string Text()
        {
            return text;
        }

        public void Text(string value)
        {
            text = value;
        }

        public ArrayList Items()
        {
            return items;
        }
    }

}
