/*
 * Parses source into the syntax tree held in Tree, sets the default highlighting styles, checks
 * where declarations may appear, and can reparse a single node in place. ParseDocument resets
 * state, reads tokens, finalizes the tree by closing unclosed blocks and hoisting children out of
 * body-less nodes, then inserts the nodes queued in pendingNodes. ParseAt finds the node under a
 * position and reparses only that node: it seeks to the node's start, clears its children and
 * reads tokens again, choosing a branch by node kind. Using nodes are handled differently: their
 * lines are copied into a separate, lazily created document highlighter, parsed there, and the
 * resulting tree is cloned back with its positions shifted. currentPosition holds the start of the
 * token being read and is saved and restored along with the caret. The option members only forward
 * to Options cast to ParserOptions.
 */
using System;
using System.Drawing;
using System.Reflection;

using VelneNo.Common;
using VelneNo.Syntax;

#region General
namespace VelneNo.Syntax.Parsers
{
	internal class ColorizingParser: SyntaxHighlighter
	{
		protected const int			IndentWidth = 2;

		/// <summary>
		/// Created on first use by Document; holds the secondary highlighter and its own line list,
		/// which are used to reparse using nodes.
		/// </summary>
		private DocCommentHighlighter	documentHighlighter;
		/// <summary>
		/// Start of the token most recently read by ReadNextToken; used as the end point of the
		/// root range, of blocks closed by CloseOpenBlocks and of some diagnostics.
		/// </summary>
		protected Point				currentPosition;
		/// <summary>
		/// Copy of currentPosition taken by SaveCaret and written back by RestoreCaret when it is
		/// called with true.
		/// </summary>
		protected Point				savedPosition;

		/// <summary>
		/// Nodes queued for insertion into Tree; ApplyPendingNodes drains the list, and ParseAt,
		/// ParseUsingNode and ResetParseState clear it.
		/// </summary>
		protected XmlNodeList	pendingNodes;

		public ColorizingParser()
		{
			pendingNodes = new XmlNodeList();
		}

		// Set default settings
		protected override void RegisterDefaultStyles()
		{
			base.SetStyle(CommonLabels.IdentifierStyle, SystemColors.ControlText);
			base.SetStyle(CommonLabels.CommentStyle, Color.Green);
			base.SetStyle(CommonLabels.ReswordStyle, Color.Blue);
			this.SetStyle(CommonLabels.XmlCommentStyle, Color.Green, FontStyle.Regular, true);
			this.SetStyle(CommonLabels.DirectiveStyle, Color.Gray, FontStyle.Regular, false);
			base.SetStyle(CommonLabels.SymbolStyle, Color.Gray);
			base.SetStyle(CommonLabels.WhitespaceStyle, Color.Empty);
			this.SetStyle(CommonLabels.StringStyle, Color.Maroon, FontStyle.Regular, true);
			base.SetStyle(CommonLabels.NumberStyle, Color.Blue);
			base.SetStyle(CommonLabels.ErrorStyle, Color.Red);
			// The highlight style is the only one here that is given a background color as well as
			// a foreground color.
			this.SetStyle(CommonLabels.HighlightStyle, Color.Black, Color.FromArgb(180, 228, 180), FontStyle.Regular, false);
		}

		// Removes matching quotes around the value
		private string StripQuotes(string value)
		{
			// The value is returned unchanged when it is shorter than 2, does not start with a
			// single or double quote, or ends with a different character; e.g. 'abc' becomes abc,
			// while a value opening with ' and closing with " is kept whole.
			if (value.Length < 2 || ((value[0] != '"' && value[0] != '\'') || value[value.Length - 1] != value[0]))
				return value;
			return value.Substring(1, value.Length - 2);
		}

		/// <summary>
		/// Pre-order depth-first search for the first node of type 57 whose name matches
		/// case-insensitively. When attributeName is not empty, the node also needs a type 59 child
		/// holding an attribute of that name, whose XmlParameter value, trimmed and unquoted,
		/// equals attributeValue exactly. Returns null when nothing matches.
		/// </summary>
		protected SyntaxRegion FindNodeByName(SyntaxRegion node, string name, string attributeName, string attributeValue)
		{
			SyntaxRegion result = null;

			if (node.NodeType == 57 && string.Compare(name, node.Name, true) == 0)
			{
				// An empty attributeName means the name match alone is enough.
				if (attributeName != string.Empty)
				{
					SyntaxRegion attributes = node.FindChildOfType(59);
					if (attributes != null && attributes.HasChildren)
					{
						foreach (SyntaxRegion attribute in attributes.Nodes)
						{
							if (string.Compare(attribute.Name, attributeName, true) == 0)
							{
								IObjectValue parameter = attribute.FindAttribute(NetNodeType.XmlParameter.ToString());
								if (parameter != null && parameter.Value is string && attributeValue == StripQuotes(((string)parameter.Value).Trim()))
								{
									result = node;
									break;
								}
							}
						}
					}
				}
				else
					result = node;
			}

			// Children are searched only when this node did not match, so the outermost match
			// wins.
			if (result == null && node.HasChildren)
			{
				foreach (SyntaxRegion child in node.Nodes)
				{
					result = FindNodeByName(child, name, attributeName, attributeValue);
					if (result != null)
						break;
				}
			}

			return result;
		}

		/// <summary>
		/// Concatenates the Name of every type 60 node in the subtree in pre-order; nodes of other
		/// types add only their descendants' text.
		/// </summary>
		protected virtual string GetNodeText(SyntaxRegion node)
		{
			string text = node.NodeType == 60 ? node.Name : string.Empty;

			if (node.HasChildren)
			{
				foreach (SyntaxRegion child in node.Nodes)
					text += GetNodeText(child);
			}

			return text;
		}

		/// <summary>
		/// Looks only at the immediately preceding sibling, and only if it has type 55; returns the
		/// text of the first matching node inside it. Returns the empty string when there is no
		/// parent, no previous sibling or no match.
		/// </summary>
		protected virtual string GetPreviousSiblingText(SyntaxRegion node, string name, string attributeName, string attributeValue)
		{
			if (node.Parent != null)
			{
				int index = node.Index - 1;
				if (index >= 0)
				{
					node = node.Parent.Nodes.GetNode(index);
					if (node.NodeType == 55)
					{
						node = FindNodeByName(node, name, attributeName, attributeValue);
						if (node != null)
							return GetNodeText(node);
					}
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Shifts a node kind from the document highlighter into this parser's numbering; e.g. kind
		/// 2 becomes 57.
		/// </summary>
		protected int MapNodeKind(int kind)
		{
			return 55 + kind;
		}

		/// <summary>
		/// Loads the text spanned by node into the document highlighter, from the node's start
		/// column on its first line through the whole of its last line. It parses that text there
		/// and copies each top-level result under node with positions shifted by node.Position.
		/// Always returns true.
		/// </summary>
		protected virtual bool ReplaceLinesFromNode(SyntaxRegion node)
		{
			XmlHighlighter highlighter = Document;
			((TextLines)highlighter.Lines).Clear();

			// The first line is cut at the start column so the copied text begins at column 0 of
			// row 0; AddPoints depends on this when mapping positions back.
			Point start = node.Range.StartPoint;
			int line = start.Y;
			while (line <= node.Range.EndPoint.Y)
			{
				((TextLines)highlighter.Lines).Add(line == node.Range.StartPoint.Y ? Lines.GetLine(line).Substring(node.Range.StartPoint.X) : Lines.GetLine(line));
				line++;
			}

			highlighter.ParseSource();

			if (highlighter.Tree.Root.HasChildren)
			{
				foreach (SyntaxRegion child in highlighter.Tree.Root.Nodes)
					CloneNodeTree(node, child, node.Position);
			}
			return true;
		}

		/// <summary>
		/// Maps a point in the copied text back into the document; X is shifted only on row 0,
		/// because only that row was cut. E.g. with offset (4,10), point (3,0) becomes (7,10) and
		/// point (3,2) becomes (3,12).
		/// </summary>
		protected Point AddPoints(Point point, Point offset)
		{
			return new Point(point.X + (point.Y == 0 ? offset.X : 0), point.Y + offset.Y);
		}

		/// <summary>
		/// Recursively copies source, its attributes and its children under parent. Every position,
		/// end point and attribute location is shifted by offset, and every node type is remapped
		/// through MapNodeKind.
		/// </summary>
		protected virtual void CloneNodeTree(SyntaxRegion parent, SyntaxRegion source, Point offset)
		{
			SyntaxRegion copy = new global::SyntaxNode(AddPoints(source.Position, offset), source.Name, MapNodeKind(source.NodeType));
			copy.Range.EndPoint = AddPoints(source.Range.EndPoint, offset);
			parent.AddNode(copy);

			if (source.HasAttributes)
			{
				foreach (IObjectValue attribute in source.Attributes)
					copy.AddAttribute(new XmlMarker(AddPoints(attribute.Location, offset), attribute.Kind, attribute.Value));
			}

			if (source.HasChildren)
			{
				foreach (SyntaxRegion child in source.Nodes)
					CloneNodeTree(copy, child, offset);
			}
		}

		/// <summary>
		/// The same instance is returned on each later call, so its Lines object is cleared and
		/// reused by each reparse.
		/// </summary>
		protected XmlHighlighter Document
		{
			get
			{
				if (documentHighlighter == null)
				{
					documentHighlighter = new DocCommentHighlighter();
					documentHighlighter.Lines = new TextLines();
				}
				return documentHighlighter;
			}
		}

		public override IParserSession CreateSession()
		{
			// Each session gets IsEnabled, which is always true here, together with the tree; its
			// options are reloaded before it is returned.
			ParserSession session = new ParserSession(IsEnabled, Tree);
			session.ReloadOptions();
			return session;
		}

		public override CharClass ClassifyCharacter(CharInfo character)
		{
			// Only in state 0 is '(' a bracket and '.' or any open-brace character a delimiter;
			// every other case falls through to the base classification.
			if ((int)character.State == 0)
			{
				char ch = character.Char;
				if (ch == '(')
					return CharClass.Bracket;
				if (ch == '.')
					return CharClass.Delimiter;
				if (Array.IndexOf<char>(OpenBraces, character.Char) >= 0)
					return CharClass.Delimiter;
			}
			return base.ClassifyCharacter(character);
		}

		/// <summary>
		/// Each option member casts Options to ParserOptions, so it throws InvalidCastException
		/// when Options is of another type.
		/// </summary>
		public void ClearOption(string name)
		{
			((ParserOptions)Options).ClearOption(name);
		}

		public bool HasOption(string name)
		{
			return ((ParserOptions)Options).HasOption(name);
		}

		public void SetOption(string name, object value)
		{
			((ParserOptions)Options).SetOption(name, value);
		}

		public bool ContainsOption(string name)
		{
			return ((ParserOptions)Options).ContainsOption(name);
		}

		public void SetTypeOption(string name, Type type)
		{
			((ParserOptions)Options).SetTypeOption(name, type);
		}

		public void SetTypeOptionFlagged(string name, Type type, bool flag)
		{
			((ParserOptions)Options).SetTypeOptionFlagged(name, type, flag);
		}

		public bool IsOptionSet(string name)
		{
			return ((ParserOptions)Options).IsOptionSet(name);
		}

		public void AddAssemblyOption(Assembly assembly)
		{
			((ParserOptions)Options).AddAssemblyOption(assembly);
		}

		public bool HasAssemblyOption(string name)
		{
			return ((ParserOptions)Options).HasAssemblyOption(name);
		}

		public bool CheckAssemblyOption(Assembly assembly, bool flag)
		{
			return ((ParserOptions)Options).CheckAssemblyOption(assembly, flag);
		}

		public bool SetBoolOption(string name, bool value)
		{
			return ((ParserOptions)Options).SetBoolOption(name, value);
		}

		public void ResetOptions()
		{
			((ParserOptions)Options).ResetOptions();
		}

		public void ReloadOptions()
		{
			((ParserOptions)Options).ReloadOptions();
		}

		/// <summary>
		/// Follows the last child at each level down to a leaf; a node without children is its own
		/// result.
		/// </summary>
		protected virtual SyntaxRegion GetLastDescendant(SyntaxRegion node)
		{
			if (node.HasChildren)
				return GetLastDescendant(node.Nodes.GetNode(node.Nodes.Count - 1));
			return node;
		}

		protected virtual void AddNodeToCurrent(SyntaxRegion node)
		{
			Tree.Current.AddNode(node);
		}

		protected virtual void AddAttributeToCurrent(IObjectValue attribute)
		{
			Tree.Current.AddAttribute(attribute);
		}

		protected virtual SyntaxRegion GetOutermostParent(SyntaxRegion node)
		{
			// Climbs while the node has type 39 and a parent, so the result is the nearest
			// ancestor-or-self that is not type 39, or the topmost type 39 node when there is no
			// such ancestor.
			while (node.Parent != null && node.NodeType == 39)
				node = node.Parent;
			return node;
		}

		protected virtual void AddDiagnostic(Point start, Point end, string name, string message)
		{
			// Only the first error is recorded: the call does nothing once Errors holds any entry.
			// The marker spans start to end and is attached to Tree.Current.
			if (Errors.Count == 0)
			{
				Marker marker = new MarkerCopy(start, name, message);
				marker.Range.EndPoint = end;
				Tree.Current.AddError(marker);
			}
		}

		protected virtual void AddMissingUnitError()
		{
			if (Errors.Count == 0)
				AddErrorMessage(CommonLabels.TypeExpectedError);
		}

		protected virtual void AddErrorMessage(string message)
		{
			// The error is placed at the end of the current token and named by the token's text,
			// and it is added only when no error exists yet.
			if (Errors.Count == 0)
				Tree.Current.AddError(new MarkerCopy(TokenEnd, TokenText, message));
		}

		/// <summary>
		/// Checks whether a declaration may appear under the outermost non-39 ancestor of
		/// Tree.Current, reports at most one error through the helpers above, and returns false
		/// when the placement is not allowed. Node kinds that are not listed always pass.
		/// </summary>
		protected virtual bool CheckUsingPlacement(SyntaxRegion node)
		{
			bool result = true;
			NetNodeType parentType = (NetNodeType)GetOutermostParent(Tree.Current).NodeType;

			switch ((NetNodeType)node.NodeType)
			{
				case NetNodeType.UsingList:
				case NetNodeType.Using:
					if (parentType != NetNodeType.Unit && parentType != NetNodeType.Namespace)
					{
						result = false;
						AddMissingUnitError();
					}
					break;
				case NetNodeType.Namespace:
					// Namespaces are allowed only in a unit or a namespace, and fail there too
					// when any Modifier attribute is internal, private or protected.
					if (parentType == NetNodeType.Unit || parentType == NetNodeType.Namespace)
					{
						if (node.HasAttributes)
						{
							foreach (IObjectValue attribute in node.Attributes)
							{
								if (attribute.Kind == NetNodeType.Modifier.ToString() && attribute.Value is string)
								{
									string modifier = (string)attribute.Value;
									if (modifier == "internal" || modifier == "private" || modifier == "protected")
									{
										AddErrorMessage(CommonLabels.NamespaceModifierError);
										result = false;
										break;
									}
								}
							}
						}
					}
					else
					{
						AddMissingUnitError();
						result = false;
					}
					break;
				case NetNodeType.Class:
				case NetNodeType.Struct:
				case NetNodeType.Interface:
				case NetNodeType.Enum:
				case NetNodeType.Operator:
					if (parentType == NetNodeType.Interface)
					{
						AddDiagnostic(node.Position, TokenEnd, node.Name, CommonLabels.InterfaceMemberError);
						result = false;
					}
					break;
				case NetNodeType.Constructor:
				case NetNodeType.Destructor:
					if (parentType == NetNodeType.Namespace || parentType == NetNodeType.Unit)
					{
						AddDiagnostic(node.Position, TokenEnd, node.Name, CommonLabels.MemberOutsideTypeError);
						result = false;
					}
					else if (parentType == NetNodeType.Interface)
					{
						AddDiagnostic(node.Position, TokenEnd, node.Name, CommonLabels.InterfaceMemberError);
						result = false;
					}
					break;
				case NetNodeType.Event:
					if (parentType == NetNodeType.Namespace || parentType == NetNodeType.Unit)
					{
						AddDiagnostic(node.Position, TokenEnd, node.Name, CommonLabels.MemberOutsideTypeError);
						result = false;
					}
					break;
				case NetNodeType.Delegate:
					if (parentType == NetNodeType.Interface)
					{
						AddDiagnostic(node.Position, TokenEnd, node.Name, CommonLabels.InterfaceMemberError);
						result = false;
					}
					else if (parentType == NetNodeType.Struct)
					{
						AddMissingUnitError();
						result = false;
					}
					break;
				case NetNodeType.Method:
				case NetNodeType.Property:
				case NetNodeType.Indexer:
					if (parentType == NetNodeType.Namespace || parentType == NetNodeType.Unit)
					{
						// Methods, properties, indexers and fields end their diagnostic at
						// currentPosition, while the other kinds end it at TokenEnd.
						AddDiagnostic(node.Position, currentPosition, node.Name, CommonLabels.MemberOutsideTypeError);
						result = false;
					}
					break;
				case NetNodeType.Field:
					if (parentType == NetNodeType.Namespace || parentType == NetNodeType.Unit)
					{
						AddDiagnostic(node.Position, currentPosition, node.Name, CommonLabels.MemberOutsideTypeError);
						result = false;
					}
					else if (parentType == NetNodeType.Interface)
					{
						AddDiagnostic(node.Position, currentPosition, node.Name, CommonLabels.InterfaceMemberError);
						result = false;
					}
					break;
			}

			return result;
		}

		/// <summary>
		/// For methods, constructors, destructors, events and accessors, an OpenBrace attribute
		/// sets HasBody and, inside an interface, adds a body error at that brace. Children are
		/// checked only when this node passed, and the parent kind is taken from Tree.Current at
		/// every level of the recursion, not from each node's own parent.
		/// </summary>
		protected virtual bool CheckAbstractMembers(SyntaxRegion node)
		{
			bool result = true;
			NetNodeType parentType = (NetNodeType)GetOutermostParent(Tree.Current).NodeType;
			NetNodeType nodeType = (NetNodeType)node.NodeType;

			switch (nodeType)
			{
				case NetNodeType.Method:
				case NetNodeType.Constructor:
				case NetNodeType.Destructor:
				case NetNodeType.Event:
				case NetNodeType.PropertyAccessor:
					IObjectValue openBrace = node.FindAttribute(NodePropertyKeys.OpenBrace);
					if (openBrace != null)
					{
						node.Flags = node.Flags | NodeFlags.HasBody;
						if (parentType == NetNodeType.Interface)
						{
							node.AddError(new MarkerCopy(openBrace.Location, openBrace.Kind, CommonLabels.InterfaceBodyError));
							result = false;
						}
					}
					break;
			}

			if (result && node.HasChildren)
			{
				foreach (SyntaxRegion child in node.Nodes)
				{
					if (!CheckAbstractMembers(child))
						result = false;
				}
			}
			return result;
		}

		protected virtual bool FinalizeTree()
		{
			bool result = true;
			SyntaxRegion root = Tree.Root;
			// The root is reset to type 1 at the origin before HandleRootNode runs. The base
			// HandleRootNode returns false, so without an override the result is false.
			root.NodeType = 1;
			root.Position = Point.Empty;
			result = HandleRootNode();
			Tree.Root.Range.EndPoint = currentPosition;
			if (!CloseOpenBlocks())
				result = false;
			if (!HoistBlockChildren(Tree.Current))
				result = false;
			return result;
		}

		/// <summary>
		/// Each node still open above the root gets a one-character brace-expected diagnostic at
		/// its start, is ended at currentPosition and is popped. Returns false when any node was
		/// open.
		/// </summary>
		protected virtual bool CloseOpenBlocks()
		{
			bool result = true;
			SyntaxRegion node = Tree.Current;
			while (node != Tree.Root)
			{
				AddDiagnostic(node.Position, new Point(node.Position.X + 1, node.Position.Y), node.Name, CommonLabels.BraceExpectedError);
				node.Range.EndPoint = currentPosition;
				Tree.Pop();
				node = Tree.Current;
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Children are processed from last to first before the node itself. A type 39 node that
		/// has a parent but no HasBody flag moves its children to that parent, drops them from
		/// itself, and adds a brace-expected error to the parent.
		/// </summary>
		protected virtual bool HoistBlockChildren(SyntaxRegion node)
		{
			bool result = true;

			if (node.HasChildren)
			{
				for (int i = node.Nodes.Count - 1; i >= 0; i--)
				{
					if (!HoistBlockChildren(node.Nodes.GetNode(i)))
						result = false;
				}
			}

			if (node.NodeType == 39 && (node.Flags & NodeFlags.HasBody) == 0 && node.Parent != null)
			{
				if (node.HasChildren)
				{
					foreach (SyntaxRegion child in node.Nodes)
						node.Parent.AddNode(child);
					node.Nodes.Clear();
				}
				node.Parent.AddError(new MarkerCopy(node.Position, node.Name, CommonLabels.BraceExpectedError));
			}
			return result;
		}

		/// <summary>
		/// The base version skips nothing; overrides decide which tokens SkipTokens and
		/// ReadNextToken pass over.
		/// </summary>
		protected virtual bool ShouldSkipToken(int token)
		{
			return false;
		}

		protected virtual bool SkipTokens()
		{
			while (ShouldSkipToken(CurrentToken))
				NextToken();
			return true;
		}

		protected virtual int ReadNextToken()
		{
			// currentPosition is set to the current token's start before advancing, so it marks
			// where this read began. The loop then advances until a printable token or the end of
			// input, consuming runs of skippable tokens through SkipTokens.
			currentPosition = TokenStart;
			int token = NextToken();
			while (!Eof && !IsPrintableToken(token))
			{
				if (ShouldSkipToken(CurrentToken))
				{
					SkipTokens();
					token = CurrentToken;
				}
				else
					token = NextToken();
			}
			return token;
		}

		protected virtual bool IsDeclarationKeyword(SyntaxRegion node)
		{
			// True only for node types 17, 18 and 19.
			switch (node.NodeType)
			{
				case 17:
				case 18:
				case 19:
					return true;
				default:
					return false;
			}
		}

		protected virtual bool IsBlockNode(SyntaxRegion node)
		{
			return RegionHelper.IsBlock(GetOutermostParent(node));
		}

		protected virtual void ApplyPendingNodes()
		{
			// Each queued node is inserted into the node found at its position, and is flagged
			// HasBody when that owner's outermost non-39 ancestor is a block. Nodes with no owner
			// are discarded when the list is cleared.
			foreach (SyntaxRegion node in pendingNodes)
			{
				SyntaxRegion owner = Tree.FindNode(node.Position, pointComparer);
				if (owner != null)
				{
					if (IsBlockNode(owner))
						node.Flags = node.Flags | NodeFlags.HasBody;
					owner.InsertNode(node, nodeComparer);
				}
			}
			pendingNodes.Clear();
		}

		/// <summary>
		/// The base hooks do nothing and return false; they are called by FinalizeTree,
		/// ParseAttributeBlock and the Parse...Node methods.
		/// </summary>
		protected virtual bool OnAfterParse()
		{
			return false;
		}

		protected virtual bool HandleMemberNode(SyntaxRegion node)
		{
			return false;
		}

		protected virtual bool HandleTypeNode(SyntaxRegion node)
		{
			return false;
		}

		protected virtual bool HandleRootNode()
		{
			return false;
		}

		protected virtual bool HandleEventNode(SyntaxRegion node)
		{
			return false;
		}

		/// <summary>
		/// Seeks to the node, clears its children and reads one token to set currentPosition, then
		/// rebuilds the children through the document highlighter. The pending list is then
		/// cleared, so nothing queued during this reparse is applied. Always returns true.
		/// </summary>
		protected virtual bool ParseUsingNode(SyntaxRegion node)
		{
			Seek(node.Position.Y, node.Position.X, 0);
			node.ClearChildren();
			ReadNextToken();
			ReplaceLinesFromNode(node);
			pendingNodes.Clear();
			return true;
		}

		/// <summary>
		/// Same seek, clear and read sequence, then hands the node to HandleTypeNode; that result
		/// is ignored and true is returned.
		/// </summary>
		protected virtual bool ParseTypeNode(SyntaxRegion node)
		{
			Seek(node.Position.Y, node.Position.X, 0);
			node.ClearChildren();
			ReadNextToken();
			HandleTypeNode(node);
			return true;
		}

		protected virtual bool ParseMemberNode(SyntaxRegion node)
		{
			Seek(node.Position.Y, node.Position.X, 0);
			node.ClearChildren();
			ReadNextToken();
			HandleMemberNode(node);
			return true;
		}

		protected virtual bool ParseEventNode(SyntaxRegion node)
		{
			Seek(node.Position.Y, node.Position.X, 0);
			node.ClearChildren();
			ReadNextToken();
			HandleEventNode(node);
			return true;
		}

		/// <summary>
		/// Walks outward from the nearest statement while it carries a Qualifier attribute. It
		/// stops at the first statement without one, or when no outer statement exists; position is
		/// not used.
		/// </summary>
		protected virtual SyntaxRegion FindEnclosingNode(SyntaxRegion node, Point position)
		{
			SyntaxRegion result = RegionHelper.FindStatement(node);
			while (result != null)
			{
				if (result.FindAttribute(NodePropertyKeys.Qualifier) == null)
					break;
				node = RegionHelper.FindStatement(result.Parent);
				if (node == null)
					break;
				result = node;
			}
			return result;
		}

		/// <summary>
		/// Reparses from the BlockStart attribute with node pushed as Tree.Current, and returns
		/// false when there is no such attribute. After parsing, the node's brace locations are
		/// copied onto the matching brace attributes of its parent. The finally block pops the node
		/// even when parsing throws, which restores Tree.Current.
		/// </summary>
		protected virtual bool ParseAttributeBlock(SyntaxRegion node, Point position)
		{
			IObjectValue attribute = node.FindAttribute(NodePropertyKeys.BlockStart);
			if (attribute != null)
			{
				Seek(attribute.Location.Y, attribute.Location.X, 0);
				node.ClearChildren();
				Tree.Push(node);
				try
				{
					ReadNextToken();
					OnAfterParse();
					if (node.Parent != null)
					{
						IObjectValue parentAttribute;
						attribute = node.FindAttribute(NodePropertyKeys.OpenBrace);
						if (attribute != null)
						{
							parentAttribute = node.Parent.FindAttribute(NodePropertyKeys.OpenBrace);
							if (parentAttribute != null)
								parentAttribute.Location = attribute.Location;
						}
						attribute = node.FindAttribute(NodePropertyKeys.CloseBrace);
						if (attribute != null)
						{
							parentAttribute = node.Parent.FindAttribute(NodePropertyKeys.CloseBrace);
							if (parentAttribute != null)
								parentAttribute.Location = attribute.Location;
						}
					}
				}
				finally
				{
					Tree.Pop();
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Prefers the nearest statement and returns its parent, with location one column after the
		/// statement start. Failing that, when the node has a block owner it returns the node
		/// itself, with location one column past the owner's open brace, or the owner's start when
		/// there is no brace. Otherwise it returns null and an empty location.
		/// </summary>
		public override SyntaxRegion GetNodeAt(Point position, out Point location)
		{
			location = Point.Empty;
			SyntaxRegion node = Tree.FindNode(position, pointComparer);
			SyntaxRegion statement = node != null ? RegionHelper.FindStatement(node) : null;
			if (statement != null)
			{
				location = statement.Position;
				location.X += 1;
				return statement.Parent;
			}

			statement = node != null ? RegionHelper.FindBlockOwner(node) : null;
			if (statement != null)
			{
				IObjectValue openBrace = statement.FindAttribute(NodePropertyKeys.OpenBrace);
				location = openBrace != null ? openBrace.Location : statement.Position;
				if (openBrace != null)
					location.X += 1;
				return node;
			}
			return null;
		}

		public override bool IsNodeValid(SyntaxRegion node)
		{
			return node != null && RegionHelper.IsBlock(node);
		}

		/// <summary>
		/// Descends from the root through the child that contains the line, and returns true when a
		/// child found this way ends on that line and is a declaration keyword node. The walk stops
		/// at the first non-root node that starts on the line.
		/// </summary>
		public override bool IsLineInNode(int line)
		{
			SyntaxRegion node = Tree.Root;
			while (node != null)
			{
				Point position = node.Position;
				if (position.Y == line && node != Tree.Root)
					break;
				node = node.FindChild(line, lineComparer);
				if (node != null)
				{
					if (node.Range.EndPoint.Y == line && IsDeclarationKeyword(node))
						return true;
				}
			}
			return false;
		}

		public override void SaveCaret()
		{
			base.SaveCaret();
			savedPosition = currentPosition;
		}

		public override void RestoreCaret(bool restorePosition)
		{
			base.RestoreCaret(restorePosition);
			if (restorePosition)
				currentPosition = savedPosition;
		}

		public override void ResetParseState()
		{
			base.ResetParseState();
			pendingNodes.Clear();
		}

		/// <summary>
		/// Pending nodes are applied only after FinalizeTree has closed and hoisted the blocks, and
		/// the base ParseDocument runs last.
		/// </summary>
		public override void ParseDocument()
		{
			ResetParseState();
			ReadNextToken();
			FinalizeTree();
			ApplyPendingNodes();
			base.ParseDocument();
		}

		/// <summary>
		/// Branches are tried in this order: using nodes, type 3, type 2, event nodes, then the
		/// root (type 1), which reparses its first type 2 child; anything else reparses the
		/// enclosing statement's attribute block. Pending nodes are applied in every case, even
		/// when no node was found.
		/// </summary>
		public override bool ParseAt(Point position)
		{
			bool result = false;
			pendingNodes.Clear();
			SyntaxRegion node = Tree.FindNode(position, pointComparer);
			if (node != null)
			{
				if (RegionHelper.IsUsingNode(node))
				{
					node = RegionHelper.GetUsingNode(node);
					result = node != null ? ParseUsingNode(node) : false;
				}
				else if (node.NodeType == 3)
					result = ParseMemberNode(node);
				else if (node.NodeType == 2)
					result = ParseTypeNode(node);
				else if (RegionHelper.IsEventNode(ref node, true))
					result = ParseEventNode(node);
				else if (node.NodeType == 1)
				{
					SyntaxRegion typeNode = node.FindChildOfType(2);
					if (typeNode != null)
						result = ParseTypeNode(typeNode);
				}
				else
				{
					node = FindEnclosingNode(node, position);
					result = node != null ? ParseAttributeBlock(node, position) : false;
				}
			}
			ApplyPendingNodes();
			return result;
		}

		public override void SetLineCommentToken()
		{
			LineComment = NodePropertyKeys.LineComment;
		}

		public override void SetOpenBraceTokens()
		{
			OpenBraces = NodePropertyKeys.OpenBraces.ToCharArray();
		}

		public override void SetCloseBraceTokens()
		{
			CloseBraces = NodePropertyKeys.CloseBraces.ToCharArray();
		}

		public override void SetAsTokens()
		{
			AsTokens = NodePropertyKeys.AsTokens.ToCharArray();
		}

		/// <summary>
		/// Compares against a fresh copy of the defaults, so this is false right after
		/// SetOpenBraceTokens and true only after the brace set has been changed.
		/// </summary>
		public override bool CanOpenBrace()
		{
			return !CharsEqual(OpenBraces, NodePropertyKeys.OpenBraces.ToCharArray());
		}

		public override bool CanCloseBrace()
		{
			return !CharsEqual(CloseBraces, NodePropertyKeys.CloseBraces.ToCharArray());
		}

		public override bool CanUseAs()
		{
			return !CharsEqual(AsTokens, NodePropertyKeys.AsTokens.ToCharArray());
		}

		public override bool IsEnabled
		{
			get
			{
				return true;
			}
		}
	}
}
#endregion
