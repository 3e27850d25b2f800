using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Defines the functionality of a code snippet, partial functionality of <see cref="Devart.SytaTor.ICodeFragment"/> 
    /// and partial functionality of <see cref="Devart.SytaTor.ICompletionItem"/> 
    /// </summary>
    public class CodeSnippet : ICodeFragment, ICompletionItem, IFilterableItem, ICloneable
    {
        /// <summary>
        /// Keys are placeholder ids; one entry per id, shared by every occurrence of that id in the
        /// code text.
        /// </summary>
        protected Dictionary<string, SnippetSubstitution> substitutions = new Dictionary<string, SnippetSubstitution>();
        string filePath = null;
        string filename;
        string title;
        string author;
        string code;
        string complexShortcut;
        string description;
        string shortcut;
        string snippetLang;
        string toolTip;
        FragmentType type;

        /// <summary>
        /// Creates an object that implements the <see cref="Devart.SytaTor.ZalbeLia.CodeSnippet"/> class.
        /// </summary>
        /// <param name="filename">File name</param>
        /// <param name="title">Code snippet name</param>
        /// <param name="author">Code snippet author</param>
        /// <param name="description">Code snippet description</param>
        public CodeSnippet(string filename, string title, string author, string description)
        {
            this.filename = filename;
            this.title = title;
            this.author = author;
            this.description = description;
        }

        /// <summary>
        /// Loads from a file; the snippet stays partly filled if the file is not well-formed XML.
        /// </summary>
        internal CodeSnippet(string path)
        {
            filePath = path;
            Load(path);
        }

        /// <summary>
        /// Returns the collection of placeholders of the code snippet.
        /// </summary>
        public IEnumerable<SnippetSubstitution> Substitutions => substitutions.Values;

        /// <summary>
        /// Returns the path to the code snippet file.
        /// </summary>
        public string FilePath => filePath;

        /// <summary>
        /// Returns the name of the code snippet file.
        /// </summary>
        public string Filename => filename;

        /// <summary>
        /// Returns whether the code snippet is valid.
        /// </summary>
        public bool IsValid => !string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(code);
        /// <summary>
        /// Returns the author of the code snippet.
        /// </summary>
        public string Author => author;
        
        /// <summary>
        /// Returns or sets the text of the code snippet.
        /// </summary>
        public string Code
        {
            get { return code; }
            set { code = value; }
        }
        public string ComplexShortcut
        {
            get { return complexShortcut; }
            set { complexShortcut = value; }
        }

        /// <summary>
        /// Returns the description of the code snippet.
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Returns the shortcut of the code snippet.
        /// </summary>
        public string Shortcut
        {
            get { return shortcut; }
            set { shortcut = value; }
        }

        /// <summary>
        /// Returns the title of the code snippet.
        /// </summary>
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>
        /// Returns the hint of the code snippet.
        /// </summary>
        public string ToolTip => toolTip;

        /// <summary>
        /// Returns or sets the type of the code snippet.
        /// </summary>
        public FragmentType Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Gets the <see cref="Devart.SytaTor.ZalbeLia.SnippetSubstitution"/>.
        /// </summary>
        /// <param name="id">The identifier of the substitution</param>
        /// <returns>The snippet substitution</returns>
        public SnippetSubstitution GetSubstitution(string id)
        {
            return substitutions[id];
        }

        /// <summary>
        /// Adds a snippet literal.
        /// </summary>
        /// <param name="literal">A <see cref="Devart.SytaTor.ZalbeLia.SnippetLiteral"/></param>
        public void AddLiteral(SnippetLiteral literal)
        {
            substitutions.Add(literal.Id, literal);
        }

        /// <summary>
        /// Removes a snippet literal.
        /// </summary>
        /// <param name="id">The identifier of a snippet literal that must be removed.</param>
        public void RemoveLiteral(string id)
        {
            substitutions.Remove(id);
        }

        /// <summary>
        /// Loads a snippet file.
        /// </summary>
        /// <param name="path">Path to the snippet file that must be loaded.</param>
        public void Load(string path)
        {
            filename = System.IO.Path.GetFileName(path);
            try
            {
                using (XmlTextReader reader = new XmlTextReader(path))
                {
                    // No resolver, so external entities and DTD references in the snippet file are
                    // never fetched.
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            string elementName = reader.Name;
                            // Elements are matched by name at any depth, so a nested Title or
                            // ToolTip overwrites an earlier one; the last seen wins.
                            switch (elementName)
                            {
                                case "Title":
                                    title = ReadElementStringValue(reader);
                                    continue;
                                case "ToolTip":
                                    toolTip = ReadElementStringValue(reader);
                                    continue;
                                case "Description":
                                    description = ReadElementStringValue(reader);
                                    continue;
                                case "Author":
                                    author = ReadElementStringValue(reader);
                                    continue;
                                case "Shortcut":
                                    shortcut = ReadElementStringValue(reader);
                                    continue;
                                // ReadSubtree confines the inner reader to this element, so its
                                // ID, ToolTip and Default never reach the outer switch.
                                case "Literal":
                                    ReadSubstitution(reader.ReadSubtree(), true);
                                    continue;
                                case "Object":
                                    ReadSubstitution(reader.ReadSubtree(), false);
                                    continue;
                                case "Code":
                                    // The attribute must be read before ReadElementStringValue
                                    // moves the reader off the element.
                                    snippetLang = reader.GetAttribute("Language");
                                    code = ReadElementStringValue(reader);
                                    continue;
                                case "SnippetType":
                                    string typeString = ReadElementStringValue(reader);
                                    if (!string.IsNullOrEmpty(typeString))
                                    {
                                        try
                                        {
                                            // Several SnippetType elements are combined with OR;
                                            // unknown names throw ArgumentException and are
                                            // skipped.
                                            type |= (FragmentType)Enum.Parse(typeof(FragmentType), typeString, ignoreCase: true);
                                        }
                                        catch (ArgumentException) { }
                                    }
                                    continue;
                            }
                        }
                    }
                }
                // A file with no valid SnippetType is treated as an expression snippet.
                if (type == FragmentType.None)
                    type = FragmentType.Expression;
                // Runs after all declarations are read so declared placeholders keep their tooltip
                // and default and only gain positions.
                UpdateSubstitutions();
            }
            catch (XmlException)
            {
                code = null;
            }
        }

        /// <summary>
        /// Records every $id$ occurrence in the code; ids used in the code but never declared get
        /// an entry with an empty default.
        /// </summary>
        void UpdateSubstitutions() {
            if (code == null) return;
            // Lazy match of word characters between dollars, so "$a$ $b$" yields a and b; "$$" and
            // "$a b$" match nothing.
            Regex regex = new Regex(@"\$(?<sub>(\w|\d)+?)\$");
            foreach (Match match in regex.Matches(code))
            {
                string id = match.Groups["sub"].Value;
                SnippetSubstitution substitution;
                if (!substitutions.TryGetValue(id, out substitution))
                {
                    substitution = new SnippetSubstitution(id, string.Empty);
                    substitutions.Add(id, substitution);
                }
                // Positions index the raw code text including both dollars, so "$x$" at index 7
                // gives Position 7, Length 3.
                substitution.Positions.Add(
                    new SubstitutionMatch()
                    {
                        Position = match.Index,
                        Length = match.Length
                    });
            }
        }

        /// <summary>
        /// Returns only the first child node's value; an element with mixed content or comments
        /// returns just that first node.
        /// </summary>
        string ReadElementStringValue(XmlReader reader)
        {
            if (reader.IsEmptyElement) return string.Empty;
            reader.Read();
            return reader.Value;
        }

        void ReadSubstitution(XmlReader reader, bool isLiteral)
        {
            string id = string.Empty;
            string toolTip = string.Empty;
            string defaultValue = string.Empty;
            string function = string.Empty;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "ID":
                            id = ReadElementStringValue(reader);
                            continue;
                        case "ToolTip":
                            toolTip = ReadElementStringValue(reader);
                            continue;
                        case "Default":
                            defaultValue = ReadElementStringValue(reader);
                            continue;
                        case "Type":
                            function = ReadElementStringValue(reader);
                            continue;
                    }
                }
            }
            SnippetSubstitution substitution;
            if (isLiteral)
            {
                substitution = new SnippetLiteral(id, toolTip, defaultValue);
            }
            else
            {
                substitution = new SnippetObject(id, toolTip, defaultValue, function);
            }
            // Indexer rather than Add, so a repeated ID replaces the earlier declaration instead
            // of throwing; a missing ID is stored under the empty string.
            substitutions[id] = substitution;

        }

        public int ImageIndex => 801;

        public int OverlayIndex => -1;

        /// <summary>
        /// The list shows and filters by shortcut, so a snippet without one shows blank text.
        /// </summary>
        public string Text => shortcut;

        public bool CanSelectAsBestMatch => true;

        public string[] FilterParts => new string[] { this.shortcut };

        /// <summary>
        /// Placeholders are cloned one by one so edits to the copy's substitutions do not reach
        /// this snippet.
        /// </summary>
        public object Clone()
        {
            CodeSnippet copy = new CodeSnippet(filename, title, author, description);
            copy.code = code;
            copy.complexShortcut = complexShortcut;
            copy.filePath = filePath;
            copy.snippetLang = snippetLang;
            copy.shortcut = shortcut;
            copy.toolTip = toolTip;
            copy.type = type;
            foreach (KeyValuePair<string, SnippetSubstitution> sub in this.substitutions)
            {
                copy.substitutions.Add(sub.Key, (SnippetSubstitution)sub.Value.Clone());
            }
            return copy;
        }
    }
}
