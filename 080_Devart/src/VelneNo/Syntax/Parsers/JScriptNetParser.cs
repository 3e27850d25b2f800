/*
 * Parses JScript .NET source into a tree of SyntaxNode2 nodes by extending the JavaScript parser
 * with extra keywords, multi-character operators, typed declarations, labels, with statements and
 * its own expression precedence chain. Top-level input flows through ParseElements, which gathers
 * modifiers and dispatches to the declaration parsers. A named declaration is appended, judged by
 * CanAppendNode, has its heritage clause and body parsed while a8s().bbm(node) is in effect, and
 * is checked by CanFinishNode at the end. Every a8s().bbm(node) call is matched by a8s().bbn() in
 * a finally block, so the pairing holds even when parsing throws. BeginParse resumes parsing at
 * the node found for a position, choosing a helper by that node's kind.
 */
using System;
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Syntax.Parsers
{
	/// <summary>
	/// ToolboxBitmap tells designers to show the embedded Images.JScriptNETParser.bmp resource,
	/// resolved relative to this type's assembly and namespace.
	/// </summary>
	[ToolboxBitmap(typeof(JScriptNetParser),"Images.JScriptNETParser.bmp")]
	internal class JScriptNetParser: JavaScriptParser
	{
		protected override void			BuildKeywordMap()
		{
			// The base keywords are registered first so these JScript .NET entries are added to
			// the inherited table rather than starting a new one.
			base.BuildKeywordMap();
			keywordMap.Add("internal",			JavaScriptLexerToken.Internal);
			keywordMap.Add("infinity",			JavaScriptLexerToken.Infinity);
			keywordMap.Add("override",			JavaScriptLexerToken.Override);
			keywordMap.Add("hide",				JavaScriptLexerToken.Hide);
			keywordMap.Add("expando",			JavaScriptLexerToken.Expando);
			keywordMap.Add("get",				JavaScriptLexerToken.Get);
			keywordMap.Add("set",				JavaScriptLexerToken.Set);
			keywordMap.Add("undefined",		JavaScriptLexerToken.Undefined);
			keywordMap.Add("decimal",			JavaScriptLexerToken.Decimal);
			keywordMap.Add("uint",				JavaScriptLexerToken.Uint);
			keywordMap.Add("ulong",			JavaScriptLexerToken.Ulong);
			keywordMap.Add("ushort",			JavaScriptLexerToken.Ushort);
		}
		protected override void			SetLanguageName()
		{
			b7().a39("jscript.NET");
		}
		protected override int			ReadPunctuator()
		{
			// The first character is consumed at once; every case that does not return leaves
			// through break, and the gdy-- after the switch steps back so base.ReadPunctuator sees
			// that same character again.
			char ch = gdz[gdy++];
			switch(ch)
			{
				case '<':
					if(bt() == '<')
					{
						gdy++;
						if(bt() == '=')
						{
							gdy++;
							return ((int)JavaScriptLexerToken.Op_shift_left_assign);
						}
						return ((int)JavaScriptLexerToken.Op_shift_left);
					}
					break;
				// Example: for >>>= the first > is consumed above, the next two and the = by the
				// gdy++ steps, giving Op_unsigned_shift_right_assign after four characters; >>x
				// gives Op_shift_right after two, and a lone > breaks to the base reader.
				case '>':
					if(bt() == '>')
					{
						gdy++;
						switch(bt())
						{
							case '>':
								gdy++;
								if(bt() == '=')
								{
									gdy++;
									return ((int)JavaScriptLexerToken.Op_unsigned_shift_right_assign);
								}
								return ((int)JavaScriptLexerToken.Op_unsigned_shift_right);
							case '=':
								gdy++;
								return ((int)JavaScriptLexerToken.Op_shift_right_assign);
							default:
								return ((int)JavaScriptLexerToken.Op_shift_right);
						}
					}
					break;
				// Unlike < and >, a single & or | never falls through to the base reader: it still
				// returns the bitwise token.
				case '&':
					switch(bt())
					{
						case '&':
							gdy++;
							return ((int)JavaScriptLexerToken.Op_and);
						case '=':
							gdy++;
							return ((int)JavaScriptLexerToken.Op_and_assign);
					}
					return ((int)JavaScriptLexerToken.Op_bitwise_and);
				case '|':
					switch(bt())
					{
						case '=':
							gdy++;
							return ((int)JavaScriptLexerToken.Op_or_assign);
						case '|':
							gdy++;
							return ((int)JavaScriptLexerToken.Op_or);
						default:
							return ((int)JavaScriptLexerToken.Op_bitwise_or);
					}
				case '^':
					if(bt() == '=')
					{
						gdy++;
						return ((int)JavaScriptLexerToken.Op_xor_assign);
					}
					return ((int)JavaScriptLexerToken.Op_xor);
				// A ? is returned as Op_conditional without examining anything after it.
				case '?':
					return ((int)JavaScriptLexerToken.Op_conditional);
				// !== yields Op_equality_comparison and != yields Op_nonequality_comparison, as
				// the enum names them; a lone ! breaks to the base reader.
				case '!':
					if(bt() == '=')
					{
						gdy++;
						if(bt() == '=')
						{
							gdy++;
							return ((int)JavaScriptLexerToken.Op_equality_comparison);
						}
						return ((int)JavaScriptLexerToken.Op_nonequality_comparison);
					}
					break;
			}
			gdy--;
			return base.ReadPunctuator();
		}
		protected override bool			IsTypeKeyword(int token)
		{
			// Decimal, Sbyte, Uint, Ulong and Ushort are matched against eh(); any other value is
			// passed to the base check together with the token argument.
			switch((JavaScriptLexerToken)eh())
			{
				case JavaScriptLexerToken.Decimal:
				case JavaScriptLexerToken.Sbyte:
				case JavaScriptLexerToken.Uint:
				case JavaScriptLexerToken.Ulong:
				case JavaScriptLexerToken.Ushort:
					return true;
				default:
					return base.IsTypeKeyword(token);
			}
		}
		protected override bool			CanAppendNode(SyntaxNode2 node)
		{
			// Node kinds not listed below are always accepted. ParseNamedDeclaration and
			// ParsePackageBody call this after AppendNode, so the node is already in the tree when
			// it is judged against the kind of a8s().bbs().
			bool result = true;
			NetNodeType parentType = (NetNodeType)a8s().bbs().bad();
			switch((NetNodeType)node.bad())
			{
				case NetNodeType.UsingList:
				case NetNodeType.Using:
					switch(parentType)
					{
						case NetNodeType.Unit:
						case NetNodeType.Namespace:
							break;
						default:
							// Outside a Unit or Namespace an import is still accepted when
							// a8s().bbs() is the same object as a8s().bbr().
							if(a8s().bbs() != a8s().bbr())
							{
								result = false;
								ReportSkippedToken();
							}
							break;
					}
					break;
				case NetNodeType.Namespace:
					switch(parentType)
					{
						case NetNodeType.Unit:
						case NetNodeType.Namespace:
							// A package carrying a Modifier annotation with a string value, which
							// is what ParseModifiers creates for each modifier keyword, is
							// rejected; the break ends the foreach after the first such
							// annotation.
							if(node.bap())
								foreach(NodeAnnotation annotation in node.bam())
									if(annotation.ba4() == NetNodeType.Modifier.ToString() && annotation.ba6() is string)
									{
										ReportErrorMessage(CommonResources.s);
										result = false;
										break;
									}
							break;
						// Under any other parent a package is reported as a skipped token, but
						// result stays true.
						default:
							ReportSkippedToken();
							break;
					}
					break;
				case NetNodeType.Class:
				case NetNodeType.Interface:
				case NetNodeType.Enum:
					// Classes, interfaces and enums may not be nested inside an interface.
					if(parentType == NetNodeType.Interface)
					{
						ReportErrorSpan(node.a97(),ek(),node.bab(),CommonResources.y);
						result = false;
					}
					break;
				case NetNodeType.Method:
				case NetNodeType.Property:
					// Methods and properties must sit inside a type: at Namespace or Unit level
					// they are rejected with resource r.
					if(parentType == NetNodeType.Namespace || parentType == NetNodeType.Unit)
					{
						ReportErrorSpan(node.a97(),lastTokenStart,node.bab(),CommonResources.r);
						result = false;
					}
					break;
				case NetNodeType.Field:
					// Fields get the same top-level check and are also rejected inside an
					// interface, with y, the resource used for types nested in an interface.
					if(parentType == NetNodeType.Namespace || parentType == NetNodeType.Unit)
					{
						ReportErrorSpan(node.a97(),lastTokenStart,node.bab(),CommonResources.r);
						result = false;
					}
					else
					if(parentType == NetNodeType.Interface)
					{
						ReportErrorSpan(node.a97(),lastTokenStart,node.bab(),CommonResources.y);
						result = false;
					}
					break;
			}
			return result;
		}
		protected override bool			CanFinishNode(SyntaxNode2 node)
		{
			bool result = true;
			NetNodeType parentType = (NetNodeType)a8s().bbs().bad();
			NetNodeType nodeType = (NetNodeType)node.bad();
			// A Method or PropertyAccessor carrying the Literals.v annotation, the key
			// ParseBlockBody also adds when it opens a type body, gains Import2; inside an
			// interface that annotation instead attaches a SyntaxError to the node and fails the
			// check.
			if(nodeType == NetNodeType.Method || nodeType == NetNodeType.PropertyAccessor)
			{
				NodeAnnotation overrides = node.a90(Literals.v);
				if(overrides != null)
				{
					node.bas(node.bar() | NodeFlags.Import2);
					if(parentType == NetNodeType.Interface)
					{
						node.a9t(new SyntaxError(overrides.ba8(),overrides.ba4(),CommonResources.z));
						result = false;
					}
				}
			}
			// Children are checked recursively only while the node itself passes; each recursive
			// call reads parentType from a8s().bbs() again rather than from the node, and every
			// child is visited even after one fails.
			if(result)
				if(node.bao())
					foreach(SyntaxNode2 child in node.bal())
						if(!CanFinishNode(child))
							result = false;
			return result;
		}
		protected override bool			ParseTopLevelStatements()
		{
			// ParseTopLevelStatements and ParseGlobalScope both end in ParseElements(false), the
			// mode where ordinary statements are allowed.
			return ParseElements(false);
		}
		protected virtual bool			ParseElements(bool inBlock)
		{
			// Modifiers read by ParseModifiers are handed to the next declaration and then
			// cleared; a directive leaves them in place, so modifiers written before a directive
			// still reach the declaration that follows it.
			bool result = true;
			NodeCollection modifiers = null;
			while(!em())
			{
				// Inside a block the loop stops at the Close_brace without consuming it, leaving
				// it to ParseBlockBody.
				if(inBlock && eh() == (int)JavaScriptLexerToken.Close_brace)
					break;
				ParseModifiers(ref modifiers);
				switch((JavaScriptLexerToken)eh())
				{
					case JavaScriptLexerToken.Class:
					case JavaScriptLexerToken.Const:
					case JavaScriptLexerToken.Enum:
					case JavaScriptLexerToken.Function:
					case JavaScriptLexerToken.Import:
					case JavaScriptLexerToken.Interface:
					case JavaScriptLexerToken.Package:
					case JavaScriptLexerToken.Var:
						if(!ParseDeclaration(modifiers))
							result = false;
						modifiers = null;
						break;
					case JavaScriptLexerToken.Directive_Literal:
						if(!ParseDirective())
							result = false;
						break;
					default:
						// Inside a type body a non-declaration is reported and skipped one token
						// at a time so the loop keeps advancing; at top level ordinary statements
						// go to ParseStatementList.
						if(inBlock)
						{
							ReportSkippedToken();
							AdvanceToken();
						}
						else
						if(!ParseStatementList(inBlock))
							result = false;
						modifiers = null;
						break;
				}
			}
			return result;
		}
		protected virtual bool			ParseDirective()
		{
			// One extra token is consumed first when ei() equals LineTerminatorInfo.LineEnd; the
			// directive itself is always consumed and reported as success.
			if(ei() == (int)LineTerminatorInfo.LineEnd)
				AdvanceToken();		
			AdvanceToken();		
			return true;
		}
		protected virtual bool			ParseDeclaration(NodeCollection modifiers)
		{
			bool result = true;
			// var and const also require a terminating semicolon, and its absence fails the result
			// after the declarations are parsed. A token outside these cases returns true without
			// consuming anything.
			switch((JavaScriptLexerToken)eh())
			{
				case JavaScriptLexerToken.Class:
					if(!BeginNamedNode(modifiers,NetNodeType.Class))
						result = false;
					break;
				case JavaScriptLexerToken.Const:
					if(!ParseVariableDeclarations(modifiers,(int)LogicalNodeType.Const))
						result = false;
					if(!ConsumeSemicolon())
						result = false;
					break;
				case JavaScriptLexerToken.Enum:
					if(!BeginNamedNode(modifiers,NetNodeType.Enum))
						result = false;
					break;
				case JavaScriptLexerToken.Function:
					if(!ParseMethodOrProperty(modifiers))
						result = false;
					break;
				case JavaScriptLexerToken.Import:
					if(!ParseImport())
						result = false;
					break;
				case JavaScriptLexerToken.Interface:
					if(!BeginNamedNode(modifiers,NetNodeType.Interface))
						result = false;
					break;
				case JavaScriptLexerToken.Package:
					if(!BeginNamedNode(modifiers,NetNodeType.Namespace))
						result = false;
					break;
				case JavaScriptLexerToken.Var:
					if(!ParseVariableDeclarations(modifiers,(int)LogicalNodeType.Var))
						result = false;
					if(!ConsumeSemicolon())
						result = false;
					break;
			}
			return result;
		}
		protected virtual bool			ParseTypeDeclaration(SyntaxNode2 node)
		{
			// Used by ParseExpressionBlock to re-parse into an existing node; a token starting
			// none of the four kinds returns false and is not consumed.
			NodeCollection modifiers = null;
			ParseModifiers(ref modifiers);
			switch((JavaScriptLexerToken)eh())
			{
				case JavaScriptLexerToken.Package:
					return ParseNamedDeclaration(modifiers,node,NetNodeType.Namespace);
				case JavaScriptLexerToken.Class:
					return ParseNamedDeclaration(modifiers,node,NetNodeType.Class);
				case JavaScriptLexerToken.Interface:
					return ParseNamedDeclaration(modifiers,node,NetNodeType.Interface);
				case JavaScriptLexerToken.Enum:
					return ParseNamedDeclaration(modifiers,node,NetNodeType.Enum);
				default:
					return false;
			}
		}
		protected virtual bool			BeginNamedNode(NodeCollection modifiers,NetNodeType nodeType)
		{
			// The node starts at the first modifier's recorded position when modifiers exist, so
			// public class C spans from public; otherwise it starts at ek().
			SyntaxNode2 node = new SyntaxNode(modifiers != null && modifiers.Count > 0 ? modifiers.ba0(0).ba8() : ek(),ej(),(int)nodeType);
			return ParseNamedDeclaration(modifiers,node,nodeType);
		}
		protected virtual bool			ParseNamedDeclaration(NodeCollection modifiers,SyntaxNode2 node,NetNodeType nodeType)
		{
			bool result = true;
			if(modifiers != null)
				node.a9s(modifiers);
			// After the keyword is skipped, a package reads a dotted name and every other kind a
			// simple identifier; if that fails nothing is appended, and only CanFinishNode and the
			// end position still run.
			AdvanceToken();
			string name;
			if(nodeType == NetNodeType.Namespace ? ReadQualifiedName(out name) : ReadIdentifierName(out name))
			{
				node.bac(name);
				node.bas(node.bar() | NodeFlags.Public2);
				// The node is appended before CanAppendNode judges it, so a rejected declaration
				// stays in the tree with its error reported.
				AppendNode(node);
				if(!CanAppendNode(node))
					result = false;
				if(nodeType != NetNodeType.Namespace)
				{
					// Heritage clauses are read with the node active because
					// ParseTypeListWithInheritance looks up the TypeList on a8s().bbs(). Packages
					// have no heritage clause; enums take : Type, other kinds take extends and
					// then implements, only in that order.
					a8s().bbm(node);
					try
					{
						if(nodeType == NetNodeType.Enum)
						{
							if(eh() == (int)JavaScriptLexerToken.Colon)
								if(!ParseTypeReference())
									result = false;
						}
						else
						{
							if(eh() == (int)JavaScriptLexerToken.Extends)
								if(!ParseTypeList())
									result = false;
							if(eh() == (int)JavaScriptLexerToken.Implements)
								if(!ParseTypeListWithInheritance())
									result = false;
						}
					}
					finally
					{
						a8s().bbn();
					}
				}
				// Literals.u is recorded at lastTokenStart, after the header, before the body is
				// parsed.
				node.a9q(new SyntaxProperty(lastTokenStart,Literals.u,null));
				if(!ParseBlockBody(node,nodeType))
					result = false;
			}
			if(!CanFinishNode(node))
				result = false;
			node.a95().bw(lastTokenStart);
			return result;
		}
		protected virtual bool			ParseImport()
		{
			// The list is unnamed and flagged Import2; ParsePackageBody then gathers consecutive
			// import statements into it, one Using node per name.
			SyntaxNode2 node = new SyntaxNode(ek(),string.Empty,(int)NetNodeType.UsingList,NodeFlags.Import2);
			return ParsePackageBody(node);
		}
		protected virtual bool			ParsePackageBody(SyntaxNode2 node)
		{
			bool result = true;
			node.a9q(new SyntaxProperty(ek(),Literals.r,Literals.ac));
			AppendNode(node);
			if(!CanAppendNode(node))
				result = false;
			a8s().bbm(node);
			try
			{
				// Each import keyword is skipped and its name handed to ParseInterfaceMember; a
				// member that fails neither stops the loop nor changes result.
				while(eh() == (int)JavaScriptLexerToken.Import)
				{
					AdvanceToken();
					ParseInterfaceMember();
				}
			}
			finally
			{
				a8s().bbn();
			}
			if(!CanFinishNode(node))
				result = false;
			node.a95().bw(lastTokenStart);
			return result;
		}
		protected virtual bool			ParseInterfaceMember()
		{
			return ParseInterfaceMemberBody(new SyntaxNode());
		}
		protected virtual bool			ParseInterfaceMemberBody(SyntaxNode2 node)
		{
			bool result = true;
			Point start = ek();
			string name;
			// A qualified-name read that fails but leaves a non-empty name still produces the
			// Using node; only an empty name fails without appending anything.
			if(ReadQualifiedName(out name) || name != string.Empty)
			{
				node.a98(start);
				node.bac(name);
				node.bae((short)NetNodeType.Using);
				AppendNode(node);
				if(!ConsumeSemicolon())
					result = false;
				node.a95().bw(lastTokenStart);
			}
			else
				result = false;
			return result;
		}
		protected virtual bool			ParseModifiers(ref NodeCollection modifiers)
		{
			// The collection is created only when the first modifier appears, so it stays null,
			// and the result false, when none precede the declaration.
			bool result = false;
			while(IsModifierToken(eh()))
			{
				result = true;
				if(modifiers == null)
					modifiers = new NodeCollectionImpl();
				// Each modifier is stored under the key Modifier with ej() as its value, which is
				// the annotation CanAppendNode inspects on packages.
				modifiers.Add(new SyntaxProperty(ek(),NetNodeType.Modifier.ToString(),ej()));
				AdvanceToken();
			}
			return result;
		}
		protected virtual bool			IsModifierToken(int token)
		{
			switch((JavaScriptLexerToken)token)
			{
				case JavaScriptLexerToken.Abstract:
				case JavaScriptLexerToken.Final:
				case JavaScriptLexerToken.Private:
				case JavaScriptLexerToken.Protected:
				case JavaScriptLexerToken.Public:
				case JavaScriptLexerToken.Static:
				case JavaScriptLexerToken.Internal:
				case JavaScriptLexerToken.Override:
				case JavaScriptLexerToken.Hide:
				case JavaScriptLexerToken.Expando:
					return true;
			}
			return false;
		}
		protected virtual bool			IsExpectedNode(NetNodeType nodeType)
		{
			// nodeType is not consulted: the result depends only on SkipUntilToken reaching an
			// Open_brace.
			return SkipUntilToken((int)JavaScriptLexerToken.Open_brace);
		}
		protected virtual bool			ParseTypeList()
		{
			// Skips extends and reads exactly one qualified name into a TypeList annotation; a
			// comma after it is left for the caller.
			AdvanceToken();		
			Point start = ek();
			string name;
			bool result = ReadQualifiedName(out name);
			if(result)
				AttachAnnotation(new SyntaxProperty(start,NetNodeType.TypeList.ToString(),name));
			return result;
		}
		protected virtual bool			ParseTypeListWithInheritance()
		{
			// Skips implements; the first name is read here and later names in the loop below,
			// with any TypeList that extends attached to a8s().bbs() serving as the starting text.
			AdvanceToken();		
			Point start = ek();
			string name;
			bool result = ReadQualifiedName(out name);
			if(result)
			{
				SyntaxNode2 node = a8s().bbs();
				NodeAnnotation typeList = node.a90(NetNodeType.TypeList.ToString());
				// Further names after commas are appended to any TypeList already attached by
				// "extends"; for example extends A implements B, C gives the text "A,B,C". The
				// first name after "implements" is appended as well.
				string types = typeList != null ? (string)typeList.ba6() + "," + name : name;
				// A name after a comma that fails to read sets result false, but the loop still
				// continues with any later commas.
				while(eh() == (int)JavaScriptLexerToken.Comma)
				{
					AdvanceToken();
					if(ReadQualifiedName(out name))
						types = types == string.Empty ? name : types + "," + name;
					else
						result = false;
				}
				// An existing TypeList is updated in place through ba7; otherwise a new one is
				// added at the position of the first implemented name.
				if(types != string.Empty)
					if(typeList != null)
						typeList.ba7(types);
					else
						node.a9q(new SyntaxProperty(start,NetNodeType.TypeList.ToString(),types));
			}
			return result;
		}
		protected virtual bool			ParseTypeReference()
		{
			// Skips the colon of an enum's underlying-type clause and records the primary type as
			// a Type annotation.
			AdvanceToken();
			Point start = ek();
			string name;
			bool result = ReadPrimaryType(out name);
			if(result)
				AttachAnnotation(new SyntaxProperty(start,NetNodeType.Type.ToString(),name));
			return result;
		}
		protected virtual bool			ParseBlockBody(SyntaxNode2 node,NetNodeType nodeType)
		{
			bool result = true;
			Point start = ek();
			// a8s().bbm(node) is called before IsExpectedNode so the node is active while tokens
			// up to the brace are skipped and while members are parsed.
			a8s().bbm(node);
			bool opened = false;
			try
			{
				opened = IsExpectedNode(nodeType);
				if(opened)
				{
					// Once the Open_brace is found, the node is marked with Literals.v and Final2
					// | Import2 before the brace itself is skipped.
					node.a9q(new SyntaxProperty(start,Literals.v,null));
					node.bas(node.bar() | (NodeFlags.Final2 | NodeFlags.Import2));
					AdvanceToken();
					switch((NetNodeType)node.bad())
					{
						case NetNodeType.Namespace:
						case NetNodeType.Class:
						case NetNodeType.Interface:
							if(!ParseElements(true))
								result = false;
							break;
						case NetNodeType.Enum:
							if(!ParseEnumMembers())
								result = false;
							break;
						// Using, UsingList and other kinds have no body parser here and fail.
						default:
							result = false;
							break;
					}
				}
			}
			finally
			{
				a8s().bbn();
			}
			// The closing brace is demanded only when the opening one was found; Literals.x then
			// marks the close, and one trailing semicolon, as in class C { };, is swallowed.
			if(opened && ExpectToken(JavaScriptLexerToken.Close_brace))
			{
				node.a9q(new SyntaxProperty(lastTokenStart,Literals.x,null));
				if(eh() == (int)JavaScriptLexerToken.Semicolon)
					AdvanceToken();
			}
			else
				result = false;
			return result;
		}
		protected virtual bool			ParseEnumMembers()
		{
			bool result = true;
			// Stops at the closing brace without consuming it, leaving it to ParseBlockBody, or
			// once em() is true.
			while(!em() && eh() != (int)JavaScriptLexerToken.Close_brace)
				if(!ParseEnumMember())
					result = false;
			return result;
		}
		protected virtual bool			ParseEnumMember()
		{
			bool result = true;
			Point start = ek();
			string name;
			// Each member becomes a Public2 Var node with an optional = initializer as its child
			// and an optional trailing comma; when no identifier can be read one token is skipped
			// so ParseEnumMembers keeps moving.
			result = ReadIdentifierName(out name);
			if(result)
			{
				SyntaxNode2 node = new SyntaxNode(start,name,(int)LogicalNodeType.Var,NodeFlags.Public2);
				AppendNode(node);
				a8s().bbm(node);
				try
				{
					if(eh() == (int)JavaScriptLexerToken.Op_assignment)
					{
						AdvanceToken();
						SyntaxNode2 value = null;
						if(!ParseExpression(ref value))
							result = false;
						if(value != null)
							node.a9m(value);
					}
					if(eh() == (int)JavaScriptLexerToken.Comma)
						AdvanceToken();
				}
				finally
				{
					a8s().bbn();
				}
				node.a95().bw(lastTokenStart);
			}
			else
				AdvanceToken();
			return result;
		}
		protected virtual bool			ParseMethodOrProperty(NodeCollection modifiers)
		{
			// The node starts at the first modifier when there is one, otherwise at the function
			// keyword. For get or set the node is appended first and ParsePropertyAccessor skips
			// that keyword and reads the property name; otherwise a missing name returns false
			// without appending the node.
			Point start = ek();
			AdvanceToken();
			SyntaxNode2 node = new SyntaxNode(modifiers != null && modifiers.Count > 0 ? modifiers.ba0(0).ba8() : start,string.Empty,(int)LogicalNodeType.NamedFunc,NodeFlags.Public2);
			if(modifiers != null)
				node.a9s(modifiers);
			switch((JavaScriptLexerToken)eh())
			{
				case JavaScriptLexerToken.Get:
				case JavaScriptLexerToken.Set:
					AppendNode(node);
					return ParsePropertyAccessor(node);
				default:
				{
					string name;
					if(ReadIdentifierName(out name))
					{
						node.bac(name);
						AppendNode(node);
						return ParseFunctionBody(node);
					}
					break;
				}
			}
			return false;
		}
		protected virtual bool			ParsePropertyAccessor(SyntaxNode2 node)
		{
			AdvanceToken();
			string name;
			if(ReadIdentifierName(out name))
			{
				node.bac(name);
				return ParseFunctionBody(node);
			}
			return false;
		}
		protected override bool			AllowBlockBody()
		{
			// Reads an optional : Type clause for the node returned by a8s().bbs().
			return ParseBaseTypeClause(a8s().bbs());
		}
		protected virtual bool			ParseBaseTypeClause(SyntaxNode2 node)
		{
			bool result = true;
			// A missing colon is success; a colon not followed by a readable type name fails
			// without attaching anything.
			if(eh() == (int)JavaScriptLexerToken.Colon)
			{
				AdvanceToken();
				Point start = ek();
				string name;
				if(ReadTypeName(out name))
					node.a9q(new SyntaxProperty(start,NetNodeType.Type.ToString(),name));
				else
					result = false;
			}
			return result;
		}
		protected override bool			ParseListItem()
		{
			bool result = true;
			// Each list item becomes a Public2 Target node with its own optional : Type clause;
			// when no identifier is read the node is never appended, yet its end position is still
			// set.
			SyntaxNode2 node = new SyntaxNode(ek(),string.Empty,(int)LogicalNodeType.Target,NodeFlags.Public2);
			string name = null;
			if(ReadIdentifierName(out name))
			{
				node.bac(name);
				AppendNode(node);
				if(!ParseBaseTypeClause(node))
					result = false;
			}
			else
				result = false;
			node.a95().bw(lastTokenStart);
			return result;
		}
		protected override bool			ParseDeclarationOrStatement(bool flag)
		{
			bool result = true;
			bool isLabel = false;
			// An identifier may start a label, so that is tried first; when name : is found the
			// label and its statement are fully parsed there and the base parser is skipped.
			if(eh() == (int)JavaScriptLexerToken.Identifier)
			{
				result = ParseLabelPrefix(out isLabel);
				if(isLabel)
					return result;
			}
			return base.ParseDeclarationOrStatement(flag);
		}
		protected override bool			ParseStatement()
		{
			switch((JavaScriptLexerToken)eh())
			{
				case JavaScriptLexerToken.With:
					return ParseWithBody();
			}
			return base.ParseStatement();
		}
		protected virtual bool			ParseWithBody()
		{
			bool result = true;
			SyntaxNode2 parent = a8s().bbs();
			// The flag value depends on whether the enclosing node is a Module lacking a
			// Literals.v annotation.
			SyntaxNode2 node = new SyntaxNode(ek(),ej(),(int)LogicalNodeType.With,parent.bad() == (int)LogicalNodeType.Module && parent.a90(Literals.v) == null ? (NodeFlags)2 : (NodeFlags)1);
			AppendNode(node);
			a8s().bbm(node);
			try
			{
				AdvanceToken();
				if(ExpectToken(JavaScriptLexerToken.Open_parens))
				{
					SyntaxNode2 expression = null;
					result = ParseExpression(ref expression);
					if(expression != null)
						node.a9m(expression);
					if(!ExpectToken(JavaScriptLexerToken.Close_parens))
						result = false;
				}
				else
					result = false;
				// The body statement is parsed even when the parentheses are missing, keeping the
				// parser moving while result records the failure.
				if(!ParseStatement())
					result = false;
			}
			finally
			{
				a8s().bbn();
			}
			node.a95().bw(lastTokenStart);
			return result;
		}
		protected virtual bool			ParseLabelPrefix(out bool isLabel)
		{
			Point start = ek();
			isLabel = false;
			// The trial read of name : sits between ee() and eg(!isLabel); eg receives true
			// exactly when no label was found, and the finally makes that call even if reading
			// throws.
			ee();
			string name;
			try
			{
				isLabel = ReadIdentifierName(out name) && ExpectToken(JavaScriptLexerToken.Colon);
			}
			finally
			{
				eg(!isLabel);
			}
			bool result = isLabel;
			if(isLabel)
			{
				SyntaxNode2 node = new SyntaxNode(start,name,(int)LogicalNodeType.Label,NodeFlags.Final2);
				AppendNode(node);
				a8s().bbm(node);
				try
				{
					// The labeled statement goes through ParseDeclarationOrStatement again, so
					// stacked labels such as a: b: x++ nest the second Label node inside the
					// first.
					result = ParseDeclarationOrStatement(true);
				}
				finally
				{
					a8s().bbn();
				}
				node.a95().bw(lastTokenStart);
			}
			return result;
		}
		protected override bool			ParseConditionalSuffix(ref SyntaxNode2 node)
		{
			bool result = ParseLogicalOrExpression(ref node);		
			if(eh() == (int)JavaScriptLexerToken.Op_conditional)
			{		
				// CreateChildNode receives the already parsed condition; each branch is then read
				// with the full ParseExpression and passed to a9m. A missing colon fails the
				// result but keeps the node with only its first branch.
				node = CreateChildNode(ek(),ej(),(int)LogicalNodeType.ifFunc,node);
				AdvanceToken();
				SyntaxNode2 operand = null;		

				if(!ParseExpression(ref operand))
					result = false;

				if(operand != null)
					node.a9m(operand);
				if(ExpectToken(JavaScriptLexerToken.Colon))
				{				
					operand = null;
					if(!ParseExpression(ref operand))
						result = false;

					if(operand != null)
						node.a9m(operand);
				}
				else
					result = false;
				node.a95().bw(lastTokenStart);
			}
			return result;
		}
		protected override bool			ParseLogicalAndExpression(ref SyntaxNode2 node)
		{
			// Precedence chain: this level calls ParseLogicalAndExpression2 (|), which calls
			// ParseBitwiseOrExpression (^), then ParseBitwiseXorExpression (&), then
			// ParseEqualityExpression. Each level parses the tighter one first and, if its own
			// operator follows, recurses on itself for the right side; so for a && b && c the node
			// built for the second && becomes the operand given to the first.
			bool result = ParseLogicalAndExpression2(ref node);		
			if(eh() == (int)JavaScriptLexerToken.Op_and)
			{				
				node = CreateChildNode(ek(),ej(),(int)LogicalNodeType.And,node);
				AdvanceToken();	
				SyntaxNode2 operand = null;		
				
				if(!ParseLogicalAndExpression(ref operand))
					result = false;			

				if(operand != null)
					node.a9m(operand);
				node.a95().bw(lastTokenStart);
			}
			return result;
		}
		protected virtual bool			ParseLogicalAndExpression2(ref SyntaxNode2 node)
		{
			// The method names are shifted against the operators: this level handles Op_bitwise_or
			// into BinaryOr.
			bool result = ParseBitwiseOrExpression(ref node);		
			if(eh() == (int)JavaScriptLexerToken.Op_bitwise_or)
			{		
				node = CreateChildNode(ek(),ej(),(int)LogicalNodeType.BinaryOr,node);
				AdvanceToken();	
				SyntaxNode2 operand = null;		
				
				if(!ParseLogicalAndExpression2(ref operand))
					result = false;			

				if(operand != null)
					node.a9m(operand);
				node.a95().bw(lastTokenStart);
			}
			return result;
		}
		protected virtual bool			ParseBitwiseOrExpression(ref SyntaxNode2 node)
		{
			// This level handles Op_xor into BinaryXor.
			bool result = ParseBitwiseXorExpression(ref node);		
			if(eh() == (int)JavaScriptLexerToken.Op_xor)
			{		
				node = CreateChildNode(ek(),ej(),(int)LogicalNodeType.BinaryXor,node);
				AdvanceToken();	
				SyntaxNode2 operand = null;		
				
				if(!ParseBitwiseOrExpression(ref operand))
					result = false;			

				if(operand != null)
					node.a9m(operand);
				node.a95().bw(lastTokenStart);
			}
			return result;
		}
		protected virtual bool			ParseBitwiseXorExpression(ref SyntaxNode2 node)
		{
			// This level handles Op_bitwise_and into BinaryAnd, directly above equality.
			bool result = ParseEqualityExpression(ref node);		
			if(eh() == (int)JavaScriptLexerToken.Op_bitwise_and)
			{		
				node = CreateChildNode(ek(),ej(),(int)LogicalNodeType.BinaryAnd,node);
				AdvanceToken();	
				SyntaxNode2 operand = null;		
				
				if(!ParseBitwiseXorExpression(ref operand))
					result = false;			

				if(operand != null)
					node.a9m(operand);
				node.a95().bw(lastTokenStart);
			}
			return result;
		}
		protected override bool			ParseRelationalExpression(ref SyntaxNode2 node)
		{
			bool result = ParseShiftExpression(ref node);		
			// All four ordering comparisons build a node of kind LT, differing only in the ej()
			// value passed to CreateChildNode. Comparisons recurse at this level for their right
			// side, while instanceof takes a full ParseExpression.
			switch((JavaScriptLexerToken)eh())
			{
				case JavaScriptLexerToken.Op_le:
				case JavaScriptLexerToken.Op_lt:
				case JavaScriptLexerToken.Op_ge:
				case JavaScriptLexerToken.Op_gt:
				{
					node = CreateChildNode(ek(),ej(),(int)LogicalNodeType.LT,node);
					AdvanceToken();	
					SyntaxNode2 operand = null;		
				
					if(!ParseRelationalExpression(ref operand))
						result = false;			

					if(operand != null)
						node.a9m(operand);
					node.a95().bw(lastTokenStart);
					break;
				}
				case JavaScriptLexerToken.Instanceof:
				{
					node = CreateChildNode(ek(),ej(),(int)LogicalNodeType.Instanceof,node);
					AdvanceToken();
					SyntaxNode2 operand = null;		

					if(!ParseExpression(ref operand))
						result = false;

					if(operand != null)
						node.a9m(operand);
					node.a95().bw(lastTokenStart);
					break;
				}
			}
			return result;
		}
		protected virtual bool			ParseShiftExpression(ref SyntaxNode2 node)
		{
			bool result = ParseAdditiveExpression(ref node);		
			// <<, >> and >>> all build a node of kind Shl; the right side recurses at this level.
			switch((JavaScriptLexerToken)eh())
			{
				case JavaScriptLexerToken.Op_shift_left:
				case JavaScriptLexerToken.Op_shift_right:
				case JavaScriptLexerToken.Op_unsigned_shift_right:
				{
					node = CreateChildNode(ek(),ej(),(int)LogicalNodeType.Shl,node);
					AdvanceToken();	
					SyntaxNode2 operand = null;		
				
					if(!ParseShiftExpression(ref operand))
						result = false;			

					if(operand != null)
						node.a9m(operand);
					node.a95().bw(lastTokenStart);
					break;
				}
			}
			return result;
		}
		protected override bool			ParseAssignmentSuffix(ref SyntaxNode2 node)
		{
			bool result = true;
			// Handles the six compound assignments that ReadPunctuator produces in this class,
			// each as an Assign node whose right side is a full expression; every other token goes
			// to the base parser.
			switch((JavaScriptLexerToken)eh())
			{
				case JavaScriptLexerToken.Op_or_assign:
				case JavaScriptLexerToken.Op_and_assign:
				case JavaScriptLexerToken.Op_xor_assign:
				case JavaScriptLexerToken.Op_shift_left_assign:
				case JavaScriptLexerToken.Op_shift_right_assign:
				case JavaScriptLexerToken.Op_unsigned_shift_right_assign:
				{
					node = CreateChildNode(ek(),ej(),(int)LogicalNodeType.Assign,node);
					AdvanceToken();
					SyntaxNode2 operand = null;

					if(!ParseExpression(ref operand))
						result = false;

					if(operand != null)
						node.a9m(operand);
					node.a95().bw(lastTokenStart);
					break;
				}
				default:
					result = base.ParseAssignmentSuffix(ref node);
					break;
			}
			return result;
		}
		protected override bool			ParsePrimaryExpression(ref SyntaxNode2 node)
		{
			// Type keywords, including the JScript .NET additions, are read as a one-token leaf of
			// kind Double holding ej(); delete and super have their own parsers and everything
			// else goes to the base.
			switch((JavaScriptLexerToken)eh())
			{
				case JavaScriptLexerToken.Boolean:
				case JavaScriptLexerToken.Byte:
				case JavaScriptLexerToken.Char:
				case JavaScriptLexerToken.Double:
				case JavaScriptLexerToken.Float:
				case JavaScriptLexerToken.Int:
				case JavaScriptLexerToken.Long:
				case JavaScriptLexerToken.Object:
				case JavaScriptLexerToken.Short:
				case JavaScriptLexerToken.String:
				case JavaScriptLexerToken.Void:
				case JavaScriptLexerToken.Undefined:
				case JavaScriptLexerToken.Decimal:
				case JavaScriptLexerToken.Sbyte:
				case JavaScriptLexerToken.Uint:
				case JavaScriptLexerToken.Ulong:
				case JavaScriptLexerToken.Ushort:
					node = new SyntaxNode(ek(),ej(),(int)LogicalNodeType.Double);
					AdvanceToken();
					return true;
				case JavaScriptLexerToken.Delete:
					return ParseNewExpression2(ref node);
				case JavaScriptLexerToken.Super:
					return ParseSuperExpression(ref node);
			}
			return base.ParsePrimaryExpression(ref node);
		}
		protected virtual bool			ParseSuperExpression(ref SyntaxNode2 node)
		{
			bool result = true;
			node = new SyntaxNode(ek(),ej(),(int)LogicalNodeType.Base);
			AdvanceToken();
			// super must be followed by ( or .; that token is left for the caller, and anything
			// else is reported as skipped and fails.
			switch((JavaScriptLexerToken)eh())
			{
				case JavaScriptLexerToken.Open_parens:
				case JavaScriptLexerToken.Dot:
					break;
				default:
					ReportSkippedToken();
					result = false;
					break;
			}
			node.a95().bw(lastTokenStart);
			return result;
		}
		protected virtual bool			ParseNewExpression2(ref SyntaxNode2 node)
		{
			bool result = true;
			// Parses delete expr into a Delete node whose operand is the full expression after the
			// keyword.
			node = new SyntaxNode(ek(),ej(),(int)LogicalNodeType.Delete);
			AdvanceToken();
			SyntaxNode2 operand = null;
			result = ParseExpression(ref operand);
			if(operand != null)
				node.a9m(operand);
			node.a95().bw(lastTokenStart);
			return result;
		}
		protected virtual bool			ParseOperatorBlock(SyntaxNode2 node,Point position)
		{
			// Only a container carrying a Literals.y annotation can be re-entered. d5 receives
			// that annotation's Y, X and 0, a9l is called on the node, and the block is parsed
			// with the node active. The result is true once started, whatever ParseBlock yields.
			NodeAnnotation annotation = node.a90(Literals.y);
			if(annotation != null)
			{
				d5(annotation.ba8().Y,annotation.ba8().X,0);
				node.a9l();
				a8s().bbm(node);
				try
				{
					AdvanceToken();
					ParseBlock();
				}
				finally
				{
					a8s().bbn();
				}
				return true;
			}
			return false;
		}
		protected virtual bool			ParseStatementBlock(SyntaxNode2 node)
		{
			// ParseStatementBlock, ParseVariableBlock and ParseExpressionBlock share one shape: d5
			// with the node's own start Y, X and 0, then a9l, skip a token, and re-parse as an
			// import list, a single import name or a type declaration. All three return true
			// regardless of the inner result.
			d5(node.a97().Y,node.a97().X,0);
			node.a9l();
			AdvanceToken();
			ParsePackageBody(node);
			return true;
		}
		protected virtual bool			ParseVariableBlock(SyntaxNode2 node)
		{
			d5(node.a97().Y,node.a97().X,0);
			node.a9l();
			AdvanceToken();
			ParseInterfaceMemberBody(node);
			return true;
		}
		protected virtual bool			ParseExpressionBlock(SyntaxNode2 node)
		{
			d5(node.a97().Y,node.a97().X,0);
			node.a9l();
			AdvanceToken();
			ParseTypeDeclaration(node);
			return true;
		}	
		public override ILanguageOptions				CreateEditorHelper()
		{
			// Completion support is a ReflectionTypeParser built on a8s(), with the default
			// assemblies registered before it is returned.
			ReflectionTypeParser parser = new ReflectionTypeParser(IsAutoCompleteEnabled(),a8s());
			parser.RegisterDefaultAssemblies();
			return parser;
		}
		protected override bool			ParseGlobalScope()
		{
			return ParseTopLevelStatements();
		}
		public override bool			BeginParse(Point position)
		{
			bool result = false;
			// Using and UsingList nodes re-read imports, type nodes re-read their declaration, and
			// any other node defers to the container that CompletionResolver.FindContainer
			// returns. A null result from either lookup gives false.
			SyntaxNode2 node = a8s().bbq(position,dyz);
			if(node != null)
				if(node.bad() == (int)NetNodeType.Using)
					result = ParseVariableBlock(node);
				else
				if(node.bad() == (int)NetNodeType.UsingList)
					result = ParseStatementBlock(node);
				else
				if(!CompletionResolver.IsTypeNode(node))
				{
					node = CompletionResolver.FindContainer(node);
					if(node != null)
						result = ParseOperatorBlock(node,position);
				}
				else
					result = ParseExpressionBlock(node);
			return result;
		}
		public override TokenCategory				ClassifyPunctuation(TokenInfo token)
		{
			// Only when (int)token.c is 0 and token.b is a space does this return TokenCategory.g;
			// any other token is classified by the base.
			if((int)token.c == 0)
			{
				char ch = token.b;
				switch(ch)
				{
					case ' ':
						return TokenCategory.g;
				}
			}
			return base.ClassifyPunctuation(token);
		}
	}
}
