/*
 * Pairs a text string with an untyped item list; every constructor creates the list, and callers
 * fill it through the returned reference.
 */
namespace VelneNo.Syntax.Parsers
{
    using System.Collections;

    internal class ParseBuffer
    {
        private string text;

        private ArrayList items;

        public ParseBuffer() {
            this.items = new ArrayList();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the item list exists here too.
        /// </summary>
        public ParseBuffer(string text) : 
                this() {
            this.text = text;
        }

        /// <summary>
        /// Stays null until set when the buffer is built without arguments.
        /// </summary>
        public string Text {
            get {
                return this.text;
            }
            set {
                this.text = value;
            }
        }

        public System.Collections.ArrayList Items {
            get {
                return this.items;
            }
        }
    }
}
