/*
 * A code snippet that is loaded from an XML file or built from code text, and that appears as a
 * completion and filter item under its shortcut. Load reads the XML once, copying header elements
 * into properties and turning each Literal or Object element into a substitution keyed by its ID.
 * ParseSubstitutions then scans Code for $name$ placeholders and records each position against the
 * matching substitution, creating an empty one for names with no declaration. Loading, parsing,
 * AddLiteral, RemoveLiteral and Clone all work on the same substitutions dictionary.
 */
using Devart.Shell.Drawing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Devart.SytaTor.DeclarationRepository;
using ImageResource = Devart.Windows.Forms.Drawing.ImageResource;

namespace Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets
{
	public class CodeSnippet : ICodeFragment, ICompletionItem, IFilterableItem, ICloneable
	{
		
		/// <summary>
		/// Sets only the header fields, so Code stays null and IsValid stays false until Code is
		/// assigned.
		/// </summary>
		public CodeSnippet(string filename, string title, string author, string description)
		{
			this.Filename = filename;
			this.Title = title;
			this.Author = author;
			this.Description = description;
		}

		
		/// <summary>
		/// Loads at once; if the XML is malformed, Code is cleared so the snippet is invalid, other
		/// fields read before the error stay set and the rest stay null.
		/// </summary>
		public CodeSnippet(string path)
		{
			// FilePath keeps the full path, while Load sets Filename to only its file-name part.
			this.FilePath = path;
			this.Load(path);
		}

		
		public IEnumerable<SnippetSubstitution> Substitutions
		{
			get
			{
				// Returns the dictionary's live value view, so later adds, removes or loads show
				// up in it.
				return this.substitutions.Values;
			}
		}

		
		public string FilePath
		{
			get
			{
				return this.filePath;
			}
			private set
			{
				this.filePath = value;
			}
		}

		
		public string Filename
		{
			get
			{
				return this.filename;
			}
			private set
			{
				this.filename = value;
			}
		}

		
		public bool IsValid
		{
			get
			{
				// Both the title and the code must be non-empty; a failed Load nulls Code and
				// makes this false.
				return !string.IsNullOrEmpty(this.Title) && !string.IsNullOrEmpty(this.Code);
			}
		}

		
		public string Author
		{
			get
			{
				return this.author;
			}
			private set
			{
				this.author = value;
			}
		}

		
		public string Code
		{
			get
			{
				return this.code;
			}
			set
			{
				this.code = value;
			}
		}

		
		public string ComplexShortcut
		{
			get
			{
				return this.complexShortcut;
			}
			set
			{
				this.complexShortcut = value;
			}
		}

		
		public string Description
		{
			get
			{
				return this.description;
			}
			set
			{
				this.description = value;
			}
		}

		
		public string Shortcut
		{
			get
			{
				return this.shortcut;
			}
			set
			{
				this.shortcut = value;
			}
		}

		
		public string Title
		{
			get
			{
				return this.title;
			}
			set
			{
				this.title = value;
			}
		}

		
		public string ToolTip
		{
			get
			{
				return this.toolTip;
			}
			private set
			{
				this.toolTip = value;
			}
		}

		
		public FragmentType Type
		{
			get
			{
				return this.type;
			}
			set
			{
				this.type = value;
			}
		}

		
		public SnippetSubstitution GetSubstitution(string id)
		{
			// Throws KeyNotFoundException for an unknown id.
			return this.substitutions[id];
		}

		
		public void AddLiteral(SnippetLiteral literal)
		{
			// Throws ArgumentException if the id is already present, whereas ReadSubstitution
			// replaces an existing entry.
			this.substitutions.Add(literal.Id, literal);
		}

		
		public void RemoveLiteral(string id)
		{
			// Does nothing if the id is absent.
			this.substitutions.Remove(id);
		}

		
		/// <summary>
		/// Existing state is not reset, so loading into a used instance keeps earlier substitutions
		/// and adds new SnippetType flags to the old Type.
		/// </summary>
		public void Load(string path)
		{
			this.Filename = Path.GetFileName(path);
			try
			{
				// Only XmlException is caught, so errors while opening the file reach the caller.
				using (XmlTextReader reader = new XmlTextReader(File.OpenRead(path)))
				{
					// With no resolver, external resources named in the XML are not fetched.
					reader.XmlResolver = null;
					while (reader.Read())
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							// Elements are matched by name at any depth, so each Title or Code
							// element found overwrites the one before it.
							switch (reader.Name)
							{
								case "Title":
									this.Title = this.ReadElementText(reader);
									break;
								case "ToolTip":
									this.ToolTip = this.ReadElementText(reader);
									break;
								case "Description":
									this.Description = this.ReadElementText(reader);
									break;
								case "Author":
									this.Author = this.ReadElementText(reader);
									break;
								case "Shortcut":
									this.Shortcut = this.ReadElementText(reader);
									break;
								case "Literal":
									this.ReadSubstitution(reader.ReadSubtree(), true);
									break;
								case "Object":
									this.ReadSubstitution(reader.ReadSubtree(), false);
									break;
								case "Code":
									// The attribute has to be read while the reader is still on
									// the element, because ReadElementText moves it to the
									// content.
									this.language = reader.GetAttribute("Language");
									this.Code = this.ReadElementText(reader);
									break;
								case "SnippetType":
								{
									string value = this.ReadElementText(reader);
									FragmentType fragmentType;
									// Parsing ignores case, and values that do not parse are
									// skipped; several SnippetType elements are combined with
									// bitwise OR.
									if (!string.IsNullOrEmpty(value) && Enum.TryParse<FragmentType>(value, true, out fragmentType))
									{
										this.Type |= fragmentType;
									}
									break;
								}
							}
						}
					}
				}
				// A file with no recognised type is treated as a plain snippet.
				if (this.Type == FragmentType.Unknown)
				{
					this.Type = FragmentType.Snippet;
				}
				// Runs after the whole file is read, so placeholders attach to the Literal and
				// Object entries already declared.
				this.ParseSubstitutions();
			}
			catch (XmlException)
			{
				// If the error happens before parsing, the substitutions read so far stay in the
				// dictionary.
				this.Code = null;
			}
		}

		
		/// <summary>
		/// Literals are added before placeholders are parsed, so each $id$ attaches to its literal.
		/// The empty title leaves the result invalid by IsValid.
		/// </summary>
		public static CodeSnippet CreateSnippet(string code, IEnumerable<SnippetLiteral> literals)
		{
			CodeSnippet snippet = new CodeSnippet(string.Empty, string.Empty, string.Empty, string.Empty)
			{
				Code = code
			};
			literals.ForEach(delegate(SnippetLiteral l)
			{
				snippet.AddLiteral(l);
			});
			snippet.ParseSubstitutions();
			return snippet;
		}

		private void ParseSubstitutions()
		{
			if (this.Code == null)
			{
				return;
			}
			// Matches either a backslash-escaped dollar sign or $name$, where the name is word
			// characters or the '|' character.
			Regex regex = new Regex("(?<escaped>\\\\\\$)|\\$(?<sub>[\\w|\\d]+)\\$");
			MatchCollection matchCollection = regex.Matches(this.Code);
			// Counts the escapes seen so far, and each one moves later positions one place left.
			// For "a\$b $x$", the escape is at index 1 and $x$ at index 5, so $x$ is stored at
			// Position 4.
			int num = 0;
			foreach (Match match in matchCollection)
			{
				if (match.Groups["escaped"].Success)
				{
					num++;
				}
				else
				{
					string value = match.Groups["sub"].Value;
					SnippetSubstitution snippetSubstitution;
					if (!this.substitutions.TryGetValue(value, out snippetSubstitution))
					{
						// A placeholder with no declared Literal or Object gets an entry whose
						// second argument is empty.
						snippetSubstitution = new SnippetSubstitution(value, string.Empty);
						this.substitutions.Add(value, snippetSubstitution);
					}
					// Length covers the whole match, including both dollar signs.
					snippetSubstitution.Positions.Add(new SubstitutionMatch
					{
						Position = match.Index - num,
						Length = match.Length
					});
				}
			}
		}

		
		/// <summary>
		/// For a non-empty element, this moves to its first child and returns that node's value,
		/// which is the text for plain text or CDATA content. The reader is left on that child.
		/// </summary>
		private string ReadElementText(XmlReader reader)
		{
			if (reader.IsEmptyElement)
			{
				return string.Empty;
			}
			reader.Read();
			return reader.Value;
		}

		
		/// <summary>
		/// Reads the subtree of one Literal or Object; any ID, ToolTip, Default or Type element
		/// that is absent stays empty, and Type is used only for objects.
		/// </summary>
		private void ReadSubstitution(XmlReader reader, bool isLiteral)
		{
			string id = string.Empty;
			string toolTip = string.Empty;
			string @default = string.Empty;
			string type = string.Empty;
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.Name)
					{
						case "ID":
							id = this.ReadElementText(reader);
							break;
						case "ToolTip":
							toolTip = this.ReadElementText(reader);
							break;
						case "Default":
							@default = this.ReadElementText(reader);
							break;
						case "Type":
							type = this.ReadElementText(reader);
							break;
					}
				}
			}
			SnippetSubstitution value = isLiteral ? new SnippetLiteral(id, toolTip, @default) : new SnippetObject(id, toolTip, @default, type);
			// Assigning through the indexer means a later declaration with the same id replaces
			// the earlier one.
			this.substitutions[id] = value;
		}

		
		public ImageResource Image
		{
			get
			{
				return CodeSnippet.SnippetImage;
			}
		}

		
		public ImageResource Overlay
		{
			get
			{
				return null;
			}
		}

		
		public string Text
		{
			get
			{
				// The completion list shows and filters this item by its shortcut.
				return this.Shortcut;
			}
		}

		
		public bool IsFormattingAllowed
		{
			get
			{
				return false;
			}
		}

		
		public CompletionTextOptions Options
		{
			get
			{
				return this.options;
			}
			set
			{
				this.options = value;
			}
		}

		
		public TreeCellAction GetAction(int key)
		{
			return TreeCellAction.Default;
		}

		
		public bool CanSelectAsBestMatch
		{
			get
			{
				return true;
			}
		}

		
		public string[] FilterParts
		{
			get
			{
				// A new one-element array is built on every read.
				return new string[]
				{
					this.Shortcut
				};
			}
		}

		
		public bool IsCodeItem
		{
			get
			{
				return true;
			}
		}

		
		/// <summary>
		/// Deep-copies each substitution through its own Clone. Options are not copied to the
		/// clone.
		/// </summary>
		public object Clone()
		{
			CodeSnippet codeSnippet = new CodeSnippet(this.Filename, this.Title, this.Author, this.Description)
			{
				Code = this.Code,
				ComplexShortcut = this.ComplexShortcut,
				FilePath = this.FilePath,
				language = this.language,
				Shortcut = this.Shortcut,
				ToolTip = this.ToolTip,
				Type = this.Type
			};
			foreach (KeyValuePair<string, SnippetSubstitution> keyValuePair in this.substitutions)
			{
				codeSnippet.substitutions.Add(keyValuePair.Key, (SnippetSubstitution)keyValuePair.Value.Clone());
			}
			return codeSnippet;
		}

		private string language;

		private string filePath;

		private string filename;

		private string code;

		private string author;

		private string complexShortcut;

		private string description;

		private string shortcut;

		private string title;

		private string toolTip;

		private FragmentType type;

		private CompletionTextOptions options;

		/// <summary>
		/// Keyed by substitution id.
		/// </summary>
		protected Dictionary<string, SnippetSubstitution> substitutions = new Dictionary<string, SnippetSubstitution>();

		private static readonly ImageResource SnippetImage = new ImageDescriptor(601);
	}
}
