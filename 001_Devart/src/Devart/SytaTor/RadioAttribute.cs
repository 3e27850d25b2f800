/*
 * Attribute that splits one backslash-separated string of choices into a dictionary. Each choice
 * maps to an optional bound value taken from "choice\value" binding strings. The dictionary is
 * filled once in the constructor, and Values returns that same instance.
 */
namespace Devart.SytaTor
{
    using System;
    using System.Collections.Generic;

    public class RadioAttribute : Attribute
    {
        private const char Separator = '\\';
        private Type resourceClassType;
        private Dictionary<string, string> valueBindings = new Dictionary<string, string>();

        public RadioAttribute(Type srClassType, string values) : this(srClassType, values, null)
        {
        }

        public RadioAttribute(Type srClassType, string values, params string[] bindingValues)
        {
            this.resourceClassType = srClassType;
            this.AddValues(values.Split(new char[] { '\\' }), bindingValues);
        }

        /// <summary>
        /// For each choice, the bindings are scanned in order, and the text after the first
        /// backslash of the first binding whose leading part equals the choice is used. Example:
        /// values "A\B" with binding "B\x" yields {A: null, B: "x"}.
        /// </summary>
        private void AddValues(string[] values, string[] bindingValues)
        {
            foreach (string choice in values)
            {
                string boundValue = null;
                if (bindingValues != null)
                {
                    foreach (string binding in bindingValues)
                    {
                        // A binding whose leading part matches a choice must contain a backslash,
                        // because bindingParts[1] is read.
                        string[] bindingParts = binding.Split(new char[] { '\\' });
                        if (choice == bindingParts[0])
                        {
                            boundValue = bindingParts[1];
                            break;
                        }
                    }
                }
                // Dictionary.Add throws on a repeated key, so each choice in values must be
                // distinct.
                this.valueBindings.Add(choice, boundValue);
            }
        }

        public Type ResourceClassType
        {
            get
            {
                return this.resourceClassType;
            }
        }

        public Dictionary<string, string> Values
        {
            get
            {
                return this.valueBindings;
            }
        }
    }
}
