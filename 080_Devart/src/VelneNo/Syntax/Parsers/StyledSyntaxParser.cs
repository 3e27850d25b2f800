/*
 * Builds and checks a syntax node tree, keeps a process-wide table of reflected types, and formats
 * member signatures for tooltips. Reparse resets state and reads statements. PostProcessRoot then
 * reports every node met from bbs() back to bbr() and merges unflagged type-39 nodes into their
 * parents, before FlushPendingNodes inserts queued nodes. ParseAtPoint instead finds the node at a
 * position and re-reads only that node, picking a routine by the node's kind; selection nodes are
 * rebuilt by parsing their text in a separate highlighter and copying the result back with shifted
 * positions. The parser methods share AnchorPoint, SavedAnchor and PendingNodes, and TypeRegistry
 * keeps four static hashtables that are filled one assembly at a time.
 */
using System;

using System.Drawing;

namespace VelneNo.Syntax.Parsers
{
  using VelneNo.Common;
  /// <summary>
  /// Parser whose virtual hooks (ShouldSkipToken, ShouldStopParsing, IsCustomDocument and the
  /// OnHandle methods) return false here, so subclasses change behaviour by overriding them rather
  /// than the parse routines.
  /// </summary>
  internal class StyledSyntaxParser : BaseParser
  { 
    #region init parser
    public StyledSyntaxParser()
      : base() 
    {
      // PendingNodes must exist before any parse: ResetState, ParseAtPoint, ParseSelectionNode and
      // FlushPendingNodes all use it without a null check.
      this.PendingNodes = new SimpleNodeList();
    }

    /// <summary>
    /// Registers one style per CommonResources key through overloads of a. Most entries give only a
    /// colour. The df, dj and dg entries also pass a font style and a flag, BackgroundRole passes
    /// two colours, and dh passes Color.Empty.
    /// </summary>
    protected override void ApplyDefaultStyles()
    {
      this.a(CommonResources.dc, SystemColors.ControlText);
      this.a(CommonResources.dd, System.Drawing.Color.Green);
      this.a(CommonResources.de, System.Drawing.Color.Blue);
      this.a(CommonResources.df, System.Drawing.Color.Green, FontStyle.Regular, true);
      this.a(CommonResources.dj, System.Drawing.Color.Gray, FontStyle.Regular, false);
      this.a(CommonResources.dq, System.Drawing.Color.Gray);
      this.a(CommonResources.dh, System.Drawing.Color.Empty);
      this.a(CommonResources.dg, System.Drawing.Color.Maroon, FontStyle.Regular, true);
      this.a(CommonResources.di, System.Drawing.Color.Blue);
      this.a(CommonResources.ForegroundRole, System.Drawing.Color.Red);
      this.a(CommonResources.BackgroundRole, System.Drawing.Color.Black, System.Drawing.Color.FromArgb(180, 228, 180), FontStyle.Regular, false);
    }
    #endregion

    #region internal functions
    /// <summary>
    /// Removes one pair of matching outer quotes, either double or single. "\"abc\"" gives abc and
    /// "\"\"" gives an empty string. "'x\"" comes back unchanged because its ends differ, and any
    /// text shorter than two characters also comes back unchanged.
    /// </summary>
    private string Unquote(string text)
    { 
      if (text.Length < 2)
        return text;
      
      if (text[0] != '"' && text[0] != '\'')
        return text;

      if (text[text.Length - 1] != text[0])
        return text;

      return text.Substring(1, text.Length - 2);
    }

    /// <summary>
    /// Depth-first search that tests a node before its descendants and returns the first match in
    /// document order. A node matches when its type is 57 and bab() equals tagName ignoring case.
    /// When paramTag is String.Empty, that is enough. Otherwise the node's type-59 child must
    /// contain a child named paramTag whose XmlParameter annotation holds a matching string value.
    /// </summary>
    protected SyntaxNode2 FindMatchingNode(SyntaxNode2 node, string tagName, string paramTag, string paramValue)
    {
      SyntaxNode2 result=null;

      // 57 is what OffsetTokenType yields for source type 2, and 59 and 60 are likewise source
      // types 4 and 5 after shifting.
      if (node.bad() == 57 && String.Compare(tagName, node.bab(), true) == 0)
      {
        // Only String.Empty skips the parameter check; a null paramTag goes on to the parameter
        // search.
        if (paramTag == String.Empty)
          result = node;
        else
        {
          SyntaxNode2 parameters=node.a9y(59);

          if (parameters != null && parameters.bao())
          {
            foreach (SyntaxNode2 child in parameters.bal())
              if (String.Compare(child.bab(), paramTag, true) == 0)
              {
                NodeAnnotation attr=child.a90(NetNodeType.XmlParameter.ToString());

                if (attr != null && attr.ba6() is string)
                  if (paramValue == Unquote(((string)attr.ba6()).Trim()))
                  {
                    result=node;
                    break;
                  }
              }
          }
        }
      }

      // Children are searched only when this node did not match, and the loop stops at the first
      // child subtree that yields a result.
      if (result == null && node.bao())    
        foreach (SyntaxNode2 child in node.bal())
        {
          result = this.FindMatchingNode(child, tagName, paramTag, paramValue);
          
          if (result != null)
            break;
        }

      return result;
    }

    /// <summary>
    /// Concatenates bab() of every type-60 node in the subtree in pre-order; nodes of any other
    /// type add nothing themselves but still pass on their descendants' text.
    /// </summary>
    protected virtual string CollectText(SyntaxNode2 node)
    {
      string text=(node.bad() == 60 ? node.bab() : String.Empty);

      if (node.bao())
      {
        foreach (SyntaxNode2 child in node.bal())
          text += this.CollectText(child);
      }
      
      return text;
    }

    /// <summary>
    /// Looks only at the sibling just before node in its parent's list, at index bax() - 1. If that
    /// sibling has type 55, it is searched with FindMatchingNode and the match's text is returned.
    /// A node with no parent, a first child (index -1), a sibling of another type, or no match all
    /// give string.Empty.
    /// </summary>
    protected virtual string GetPreviousSiblingText(SyntaxNode2 node, string tagName, string paramTag, string paramValue)
    {
      if (node.a92() != null)
      {
        int index=(node.bax()-1);

        if (index >= 0)
        {
          node = node.a92().bal().bay(index);
          
          if (node.bad() == 55)
          {
            node = this.FindMatchingNode(node, tagName, paramTag, paramValue);
            if (node != null)
              return this.CollectText(node);
          }
        }
      }

      return string.Empty;
    }

    /// <summary>
    /// Moves a type from the buffer highlighter into the range starting at 55: type 0 becomes 55
    /// and type 2 becomes 57, the values GetPreviousSiblingText and FindMatchingNode test for.
    /// </summary>
    protected int OffsetTokenType(int type)
    {
      return (55 + type);
    }

    /// <summary>
    /// Re-tokenizes the text covered by node through the shared Buffer highlighter, then copies
    /// every top-level node it produces under node. The result is always true.
    /// </summary>
    protected virtual bool ParseSelectionRange(SyntaxNode2 node)
    {
      // Buffer is created on first use and reused, so the line list is cleared first; otherwise
      // text from an earlier selection would stay in front of this one.
      XmlHighlighter highlighter=this.Buffer;
      ((VelneNo.Syntax.g)highlighter.en()).Clear();

      System.Drawing.Point start=node.a95().bt();
      for (int line=start.Y; line <= node.a95().bv().Y; line++)
        ((VelneNo.Syntax.g)highlighter.en()).Add(line == node.a95().bt().Y
          ? this.en().p4(line).Substring(node.a95().bt().X)
          : this.en().p4(line));

      highlighter.ResetAndParse();

      if (highlighter.a8s().bbr().bao())
      {
        // Passing node.a97() as the offset lets AddOffset map buffer positions back into the
        // document.
        foreach (SyntaxNode2 child in highlighter.a8s().bbr().bal())
          this.CopyNodeTree(node, child, node.a97());
      }

      return true;            
    }
    
    /// <summary>
    /// Maps a buffer position to the document. Only row 0 of the buffer was cut mid-line by
    /// ParseSelectionRange, so X is shifted only there, while Y is always shifted. With offset
    /// (4,10), (2,0) becomes (6,10) and (2,1) becomes (2,11).
    /// </summary>
    protected System.Drawing.Point AddOffset(System.Drawing.Point point, System.Drawing.Point offset)
    {
      return new Point(point.X+(point.Y == 0 ? offset.X : 0), point.Y+offset.Y);
    }

    /// <summary>
    /// Deep-copies source under target. Each copy gets a shifted a97() position, the same bab(),
    /// and a type moved by OffsetTokenType. Annotations are rebuilt as SyntaxProperty objects with
    /// shifted positions, and children are copied recursively in their original order. The source
    /// tree is only read.
    /// </summary>
    protected virtual void CopyNodeTree(SyntaxNode2 target, SyntaxNode2 source, System.Drawing.Point offset)
    {
      SyntaxNode2 node=new SyntaxNode(
        this.AddOffset(source.a97(), offset), source.bab(), 
        this.OffsetTokenType(source.bad()));

      // The a95().bv() point is shifted with the same offset as the start, so both ends of the
      // copied range use document coordinates.
      node.a95().bw(this.AddOffset(source.a95().bv(), offset));

      // The copy is attached before its children are added, and each child then attaches itself to
      // this copy through the recursive call.
      target.a9m(node);
      
      if (source.bap())
      {
        foreach (NodeAnnotation attr in source.bam())
          node.a9q(new SyntaxProperty(
            this.AddOffset(attr.ba8(), offset), 
            attr.ba4(), attr.ba6()));
      }

      if (source.bao())
      {
        foreach (SyntaxNode2 child in source.bal())
          this.CopyNodeTree(node, child, offset);
      }
    }

    /// <summary>
    /// Lazily creates one DocCommentHighlighter, wired through eo to a new g instance, and returns
    /// the same object on every later call.
    /// </summary>
    protected XmlHighlighter Buffer
    {
      get
      {
        if (buffer == null)
        {
          buffer=new DocCommentHighlighter();
          buffer.eo(
            new VelneNo.Syntax.g());
        }

        return buffer;
      }
    }
    #endregion

    #region itokenprovider
    /// <summary>
    /// Each call builds a new ReflectionTypeParser from SupportsMultiline (true in this class) and
    /// a8s(), and loads its default assemblies before handing it out.
    /// </summary>
    public override ILanguageOptions CreateNavigator()
    {
      ReflectionTypeParser parser=new ReflectionTypeParser(this.SupportsMultiline, this.a8s());
      parser.RegisterDefaultAssemblies();
      return parser;
    }

    /// <summary>
    /// When info.c is 0, '(' maps to TokenCategory.d, and '.' or any character in a80() maps to
    /// TokenCategory.c. '(' is tested first, so it stays d even if a80() contains it. Every other
    /// case falls back to the base class.
    /// </summary>
    public override TokenCategory ClassifyChar(TokenInfo info)
    {
      if (info.c == 0)
      {
        switch (info.b)
        {
        case '(':
          return TokenCategory.d;

        case '.':
          return TokenCategory.c;
        }

        if (Array.IndexOf(this.a80(), info.b) >= 0)
          return TokenCategory.c;
      }
        
      return base.ClassifyChar(info);
    }
    #endregion

    #region public functions
    
    #region directives
    // usings
    public void AddKeyword(string name)
    {
      ((ParserSchema)this.a8x()).AddUsing(name);
    }

    // usings
    public bool HasKeyword(string name)
    {
      // Returns the result of the schema's RemoveUsing for the name.
      return ((ParserSchema)this.a8x()).RemoveUsing(name);
    } 
    
    /// <summary>
    /// Like the other directive methods, this casts a8x() to ParserSchema, so an a8x() of any other
    /// type throws InvalidCastException. This method forwards to RegisterSymbol.
    /// </summary>
    public void SetOption(string name, object value)
    {
      ((ParserSchema)this.a8x()).RegisterSymbol(name, value);
    }
    
    /// <summary>
    /// Returns the result of the schema's UnregisterSymbol.
    /// </summary>
    public bool HasOption(string name)
    {
      return ((ParserSchema)this.a8x()).UnregisterSymbol(name);
    }
    
    public void RegisterType(string name, System.Type type)
    {
      ((ParserSchema)this.a8x()).RegisterType(name, type);
    }
    
    public void RegisterTypeFlagged(string name, System.Type type, bool flag)
    {
      ((ParserSchema)this.a8x()).RegisterTypeInternal(name, type, flag);
    }
    
    /// <summary>
    /// Returns the result of the schema's UnregisterType.
    /// </summary>
    public bool HasType(string name)
    {
      return ((ParserSchema)this.a8x()).UnregisterType(name);
    }

    // parse assemblies
    public void LoadAssembly(System.Reflection.Assembly assembly)
    {
      ((ParserSchema)this.a8x()).RegisterAssembly(assembly);
    }

    /// <summary>
    /// Returns the result of the schema's LoadAssemblyByName for the name.
    /// </summary>
    public bool ContainsNamespace(string name)
    {
      return ((ParserSchema)this.a8x()).LoadAssemblyByName(name);
    }
    
    /// <summary>
    /// Returns the result of the schema's UnregisterAssembly, passing the flag through.
    /// </summary>
    public bool LoadAssemblyFlagged(System.Reflection.Assembly assembly, bool flag)
    {
      return ((ParserSchema)this.a8x()).UnregisterAssembly(assembly, flag);
    }
    
    /// <summary>
    /// Returns the result of the schema's UnloadAssembly, passing the flag through.
    /// </summary>
    public bool SetNamespaceFlag(string name, bool flag)
    {
      return ((ParserSchema)this.a8x()).UnloadAssembly(name, flag);
    }
    #endregion

    /// <summary>
    /// Forwards to the schema's RegisterAllAssemblies.
    /// </summary>
    public void ClearRegistry()
    {
      ((ParserSchema)this.a8x()).RegisterAllAssemblies();
    }

    /// <summary>
    /// Forwards to the schema's RegisterDefaultAssemblies, the same call CreateNavigator makes on
    /// each new navigator.
    /// </summary>
    public void Initialize()
    {
      ((ParserSchema)this.a8x()).RegisterDefaultAssemblies();
    }
    #endregion

    #region public methods
    /// <summary>
    /// Follows the last child at every level and returns the deepest node reached, or node itself
    /// when it has no children.
    /// </summary>
    protected virtual SyntaxNode2 GetLastDescendant(SyntaxNode2 node)
    {
      if (node.bao())
        return this.GetLastDescendant(node.bal().bay(node.bal().Count - 1));

      return node;            
    }

    /// <summary>
    /// Appends to a8s().bbs() with a9m, the same call CopyNodeTree uses to attach children.
    /// </summary>
    protected virtual void AppendNode(SyntaxNode2 node)
    {
      this.a8s().bbs().a9m(node);            
    }
    
    protected virtual void AppendAttribute(NodeAnnotation attr)
    {
      this.a8s().bbs().a9q(attr);
    }

    /// <summary>
    /// Climbs past type-39 nodes and returns the first ancestor-or-self that is not type 39. For a
    /// chain A(type 5) &gt; B(39) &gt; C(39), starting at C returns A. A type-39 node without a
    /// parent is returned as is.
    /// </summary>
    protected virtual SyntaxNode2 GetRootNode(SyntaxNode2 node)
    {
      while (node.a92() != null)
        if (node.bad() == 39)
          node = node.a92();
        else
          break;

      return node;            
    }

    /// <summary>
    /// Records nothing while b1() has any entries. Otherwise the error spans start to end, with end
    /// set through bbe().bw, and is attached to a8s().bbs().
    /// </summary>
    protected virtual void AddError(System.Drawing.Point start, System.Drawing.Point end, string text, string message)
    {
      if (this.b1().Count == 0)
      {
        ParseError error=new SyntaxError(start, text, message);
        error.bbe().bw(end);

        this.a8s().bbs().a9t(error);
      }
    }
    
    /// <summary>
    /// Uses the CommonResources.aa message; AddErrorMessage repeats the same b1() guard.
    /// </summary>
    protected virtual void AddGenericError()
    {
      if (this.b1().Count == 0)
        this.AddErrorMessage(CommonResources.aa);
    }

    /// <summary>
    /// Builds the error from ek() and ej() and attaches it to a8s().bbs(), but only while b1() is
    /// empty.
    /// </summary>
    protected virtual void AddErrorMessage(string message)
    {
      if (this.b1().Count == 0)
      {
        this.a8s().bbs().a9t(new SyntaxError(
          this.ek(), this.ej(), message));
      }
    }
    #endregion

    #region internal methods
    /// <summary>
    /// Decides whether node may appear inside the current container. The container's type is that
    /// of GetRootNode(a8s().bbs()), so type-39 wrappers are skipped. Each rule that fails records
    /// an error and makes the result false. Node types not listed always pass.
    /// </summary>
    protected virtual bool ValidateNodePlacement(SyntaxNode2 node)
    {
      bool result=true;

      NetNodeType parentType = (NetNodeType)this.GetRootNode(this.a8s().bbs()).bad();

      switch ((NetNodeType)node.bad())
      {
      case NetNodeType.UsingList:
      case NetNodeType.Using:
        // Using directives are allowed only directly in a unit or namespace.
        switch (parentType)
        {
        case NetNodeType.Unit:
        case NetNodeType.Namespace:
          break;

        default:
          result=false;
          this.AddGenericError();
          break;
        }
          
        break;

      case NetNodeType.Namespace:
        if (parentType != NetNodeType.Unit && parentType != NetNodeType.Namespace)
        {
          // An error is recorded here and result becomes false, so callers see this placement as
          // a failure.
          result=false;
          this.AddGenericError();
          break;
        }

        if (!node.bap())
          break;

        // Only the first annotation whose value is "internal", "private" or "protected" is
        // reported, and the comparison is exact, so "Internal" passes.
        foreach (NodeAnnotation attr in node.bam())
          if (attr.ba4() == NetNodeType.Modifier.ToString() 
            && attr.ba6() is string)
          {
            string modifier=(string)attr.ba6();

            if (modifier == "internal" || modifier == "private" || modifier == "protected")
            {
              this.AddErrorMessage(CommonResources.s);
              result=false;
              break;
            }
          }
              
        break;
      
      case NetNodeType.Class:
      case NetNodeType.Struct:
      case NetNodeType.Interface:
      case NetNodeType.Enum:
      case NetNodeType.Operator:
        // Classes, structs, interfaces, enums and operators are rejected only inside an interface;
        // namespace and unit level are allowed.
        if (parentType == NetNodeType.Interface)
        {
          this.AddError(node.a97(), this.ek(), node.bab(), CommonResources.y);
          result=false;
        }
        
        break;

      case NetNodeType.Constructor:
      case NetNodeType.Destructor:
        // Constructors and destructors fail at namespace or unit level with message r, and inside
        // an interface with message y.
        if (parentType == NetNodeType.Namespace || parentType == NetNodeType.Unit)
        {
          this.AddError(node.a97(), this.ek(), node.bab(), CommonResources.r);
          result=false;
        }
        else if (parentType == NetNodeType.Interface)
        {
          this.AddError(node.a97(), this.ek(), node.bab(), CommonResources.y);
          result=false;
        }

        break;

      case NetNodeType.Event:
        if (parentType == NetNodeType.Namespace || parentType == NetNodeType.Unit)
        {
          this.AddError(node.a97(), this.ek(), node.bab(), CommonResources.r);
          result=false;
        }

        break;
      
      // Delegates are rejected inside an interface with message y and inside a struct with the
      // generic message.
      case NetNodeType.Delegate:
        if (parentType == NetNodeType.Interface)
        {
          this.AddError(node.a97(), this.ek(), node.bab(), CommonResources.y);
          result=false;
        }
        else if (parentType == NetNodeType.Struct)
        {
          this.AddGenericError();
          result=false;
        }

        break;

      case NetNodeType.Method:
      case NetNodeType.Property:
      case NetNodeType.Indexer:
        if (parentType == NetNodeType.Namespace || parentType == NetNodeType.Unit)
        {
          // AnchorPoint holds what el() returned when ReadStatement last started, or the value
          // PopAnchor restored. That value, not ek(), is the error's end here.
          this.AddError(node.a97(), AnchorPoint, node.bab(), CommonResources.r);
          result=false;
        }

        break;

      case NetNodeType.Field:
        if (parentType == NetNodeType.Namespace || parentType == NetNodeType.Unit)
        {
          this.AddError(node.a97(), AnchorPoint, node.bab(), CommonResources.r);
          result=false;
        }
        else if (parentType == NetNodeType.Interface)
        {
          this.AddError(node.a97(), AnchorPoint, node.bab(), CommonResources.y);
          result=false;
        }                  

        break;
      }

      return result;
    }
    
    /// <summary>
    /// Marks each method, constructor, destructor, event or accessor that carries a Literals.v
    /// annotation with NodeFlags.e. Inside an interface it also attaches error z to the node
    /// directly, which bypasses the b1() guard. A failing node's children are not visited.
    /// </summary>
    protected virtual bool CheckModifiers(SyntaxNode2 node)
    {
      bool result=true;

      // The container type comes from a8s().bbs(), not from node, so every level of the recursion
      // tests against the same container.
      NetNodeType parentType=(NetNodeType)this.GetRootNode(this.a8s().bbs()).bad();
          
      switch ((NetNodeType)node.bad())
      {
      case NetNodeType.Method:
      case NetNodeType.Constructor:
      case NetNodeType.Destructor:
      case NetNodeType.Event:
      case NetNodeType.PropertyAccessor:
        NodeAnnotation attr=node.a90(Literals.v);
        if (attr == null)
          break;

        // NodeFlags.e is the flag that keeps a type-39 node from being merged into its parent by
        // NormalizeBlocks.
        node.bas(node.bar() | NodeFlags.e);
          
        if (parentType == NetNodeType.Interface)
        {          
          node.a9t(new SyntaxError(
            attr.ba8(), attr.ba4(), CommonResources.z));

          result=false;
        }
        break;
      }
          
      // All children are checked even after one fails; any failure makes the result false.
      if (result)
        if (node.bao())
          foreach (SyntaxNode2 child in node.bal())
            if (!this.CheckModifiers(child))
              result=false;
        
      return result;
    }

    /// <summary>
    /// Finishes a full parse on the root bbr(). The order matters: ReportUnclosed must run first so
    /// that bbs() is back at bbr() when NormalizeBlocks starts from it.
    /// </summary>
    protected virtual bool PostProcessRoot()
    {
      bool result=true;
      SyntaxNode2 root=this.a8s().bbr();

      root.bae(1);
      root.a98(System.Drawing.Point.Empty);
        
      // The result starts as IsCustomDocument(), which is false in this class, so here the method
      // returns false whatever the later steps report; Reparse ignores the value.
      result=this.IsCustomDocument();                        
      this.a8s().bbr().a95().bw(AnchorPoint);

      if (!this.ReportUnclosed())
        result=false;

      if (!this.NormalizeBlocks(this.a8s().bbs()))
        result=false;

      return result;
    }

    /// <summary>
    /// Visits each node from bbs() until bbs() is the same object as bbr(). For each one it records
    /// an error one column wide with message aj (subject to AddError's guard), sets its a95() end
    /// to AnchorPoint, and calls bbn(). The result is true only when no node was visited.
    /// </summary>
    protected virtual bool ReportUnclosed()
    {
      bool result=true;

      for (SyntaxNode2 node=this.a8s().bbs(); 
        !object.ReferenceEquals(node, this.a8s().bbr()); 
        node.a95().bw(AnchorPoint), this.a8s().bbn(), node=this.a8s().bbs(), 
        result=false)
      {
        this.AddError(node.a97(), new System.Drawing.Point(
          node.a97().X+1, node.a97().Y), node.bab(), CommonResources.aj);
      }

      return result;
    }

    /// <summary>
    /// Post-order pass over the tree. A type-39 node with a parent and without NodeFlags.e hands
    /// its children to that parent, keeps an empty child list, and leaves error aj on the parent.
    /// </summary>
    protected virtual bool NormalizeBlocks(SyntaxNode2 node)
    {
      bool result=true;

      if (node.bao())
      {
        // Children are visited from last to first because the merge below appends to the parent's
        // list while the parent is iterating it. Appended nodes get indexes above i, so the
        // falling index never revisits them, and they were already normalized.
        for (int i=(node.bal().Count-1); i >= 0; i--)
          if (!this.NormalizeBlocks(node.bal().bay(i)))
            result=false;
      }

      if (node.bad() == 39 && (node.bar() & NodeFlags.e) == 0)
        if (node.a92() != null)
        {
          if (node.bao())
          {
            foreach (SyntaxNode2 child in node.bal())
              node.a92().a9m(child);

            node.bal().Clear();
          }

          node.a92().a9t(new SyntaxError(
            node.a97(), node.bab(), CommonResources.aj));
        }

      return result;
    }

    protected virtual bool ShouldSkipToken(int token)
    {
      return false;
    }

    /// <summary>
    /// Calls d6() as long as ShouldSkipToken accepts eh(); with the base hook this never calls
    /// d6(). The result is always true.
    /// </summary>
    protected virtual bool SkipTokens()
    {
      while (this.ShouldSkipToken(this.eh()))
        this.d6();
      
      return true;
    }
    
    /// <summary>
    /// Sets AnchorPoint first, then reads tokens with d6() until em() reports true or a9g accepts
    /// the current token, and returns that token.
    /// </summary>
    protected virtual int ReadStatement()
    {
      AnchorPoint=this.el();

      int token=this.d6();
      while (!this.em() && !this.a9g(token)) 
      {
        // After skipping, token is taken from eh() instead of d6(), because SkipTokens has already
        // moved past the skipped tokens.
        if (this.ShouldSkipToken(this.eh()))
        {
          this.SkipTokens();
          token=this.eh();
          continue;
        }

        token=this.d6();
      }

      return token;
    }

    /// <summary>
    /// True only for node types 17, 18 and 19; IsLineInNode uses this test.
    /// </summary>
    protected virtual bool IsSpecialNodeType(SyntaxNode2 node)
    {
      switch (node.bad())
      {
      case 17:
      case 18:
      case 19:
        return true;

      default :
        return false;
      }
    }

    /// <summary>
    /// Type-39 wrappers are looked through before the type test.
    /// </summary>
    protected virtual bool IsTerminal(SyntaxNode2 node)
    {
      return CompletionResolver.IsTypeNode(this.GetRootNode(node));
    }
    
    /// <summary>
    /// Inserts each queued node into the node that bbq finds at its position. A queued node for
    /// which bbq finds nothing is dropped, because the list is cleared afterwards in every case.
    /// Reparse runs this after PostProcessRoot, so the NodeFlags.e set here does not affect that
    /// pass's merging.
    /// </summary>
    protected virtual void FlushPendingNodes()
    {
      foreach (SyntaxNode2 pending in PendingNodes)
      {
        SyntaxNode2 target=this.a8s().bbq(pending.a97(), dyz);          

        if (target != null)
        {
          if (this.IsTerminal(target))
            pending.bas(pending.bar() | NodeFlags.e);

          target.a9n(pending, dza);
        }
      }

      PendingNodes.Clear();
    }
    
    /// <summary>
    /// The return values of this hook and the OnHandle hooks below are ignored by their callers in
    /// this class.
    /// </summary>
    protected virtual bool ShouldStopParsing()
    {
      return false;
    }
    
    protected virtual bool OnHandleClass(SyntaxNode2 node)
    {
      return false;
    }
    
    protected virtual bool OnHandleSpan(SyntaxNode2 node)
    {
      return false;
    }
    
    protected virtual bool IsCustomDocument()
    {
      return false;
    }

    protected virtual bool OnHandleToken(SyntaxNode2 node)
    {
      return false;
    }

    /// <summary>
    /// Like the other single-node routines, this repositions with d5 using the node's Y before its
    /// X, calls a9l on the node, and reads one statement. It then rebuilds the node's children from
    /// the highlighter buffer.
    /// </summary>
    protected virtual bool ParseSelectionNode(SyntaxNode2 node)
    {
      this.d5(node.a97().Y, node.a97().X, 0);
      node.a9l();
      this.ReadStatement();

      this.ParseSelectionRange(node);
      // PendingNodes is cleared here, so the FlushPendingNodes call in ParseAtPoint inserts
      // nothing for selection nodes.
      PendingNodes.Clear();

      return true;
    }

    protected virtual bool ParseSpanNode(SyntaxNode2 node)
    {
      this.d5(node.a97().Y, node.a97().X, 0);
      node.a9l();
      this.ReadStatement();

      this.OnHandleSpan(node);
      return true;
    }
    
    protected virtual bool ParsePatternNode(SyntaxNode2 node)
    {
      this.d5(node.a97().Y, node.a97().X, 0);
      node.a9l();
      this.ReadStatement();

      this.OnHandleClass(node);
      return true;
    }

    protected virtual bool ParseTokenNode(SyntaxNode2 node)
    {
      this.d5(node.a97().Y, node.a97().X, 0);
      node.a9l();
      this.ReadStatement();

      this.OnHandleToken(node);
      return true;
    }

    /// <summary>
    /// Starts from FindContainer(node) and moves outward while the current container carries a
    /// Literals.z annotation. It returns the first container without that annotation, or the last
    /// one found if no further container exists. With containers A(z) &gt; B(z) &gt; C, starting
    /// inside A gives C.
    /// </summary>
    protected virtual SyntaxNode2 FindEnclosingNode(SyntaxNode2 node, System.Drawing.Point position)
    {
      SyntaxNode2 result=CompletionResolver.FindContainer(node);

      for (; result != null; result=node)
      {
        if (result.a90(Literals.z) == null)
          break;

        node=CompletionResolver.FindContainer(result.a92());
        if (node == null)
          break;
      }

      return result;
    }

    /// <summary>
    /// Re-reads node from the position of its Literals.y annotation and returns true; without that
    /// annotation it returns false and does nothing.
    /// </summary>
    protected virtual bool TryCompleteNode(SyntaxNode2 node, System.Drawing.Point position)
    {
      NodeAnnotation attr=node.a90(Literals.y);
      if (attr != null)
      {
        this.d5(attr.ba8().Y, attr.ba8().X, 0);
        node.a9l();
        // bbm(node) is paired with the bbn() call in finally, so the pair stays balanced even if
        // ReadStatement throws.
        this.a8s().bbm(node);

        try
        {
          this.ReadStatement();
          this.ShouldStopParsing();

          // After the read, the points of the node's v and x annotations are copied into the
          // parent's annotations of the same keys, where the parent has them.
          if (node.a92() != null)
          {
            attr=node.a90(Literals.v);
            if (attr != null)
            {
              NodeAnnotation parentAttr=node.a92().a90(Literals.v);
              if (parentAttr != null)
                parentAttr.ba9(attr.ba8());
            }

            attr=node.a90(Literals.x);
            if (attr != null)
            {
              NodeAnnotation parentAttr=node.a92().a90(Literals.x);
              if (parentAttr != null)
                parentAttr.ba9(attr.ba8());
            }
          }
        }
        finally
        {
          this.a8s().bbn();
        }

        return true;
      }

      return false;
    }

    /// <summary>
    /// With a container from FindContainer, start is one column past the container's position and
    /// the container's parent is returned. Otherwise, with an enclosing type, start comes from its
    /// v annotation plus one column (or its own position unchanged) and the found node is returned.
    /// If neither exists, start stays Point.Empty and the result is null.
    /// </summary>
    public override SyntaxNode2 GetNodeAt(System.Drawing.Point position, out System.Drawing.Point start)
    {
      start = System.Drawing.Point.Empty;

      SyntaxNode2 node=this.a8s().bbq(position, dyz);
      SyntaxNode2 container=(node != null ? CompletionResolver.FindContainer(node) : null);
        
      if (container != null)
      {
        start = container.a97();
        start.X += 1;

        return container.a92();
      }
      else
      {
        container=(node != null ? CompletionResolver.FindEnclosingType(node) : null);
        
        if (container != null)
        {
          NodeAnnotation attr=container.a90(Literals.v);
          start = (attr != null ? attr.ba8() : container.a97());
          if (attr != null)
            start.X += 1;

          return node;
        }
      }
            
      return null;
    }

    public override bool IsBlockNode(SyntaxNode2 node)
    {
      if (node != null)
        return CompletionResolver.IsTypeNode(node);

      return false;
    }

    /// <summary>
    /// Walks down from bbr() one a9z step at a time. It returns true when a step lands on a
    /// type-17..19 node whose a95().bv() row is line. It stops with false once a node other than
    /// the root starts on line, or a9z returns null. The root is exempt so the walk can begin.
    /// </summary>
    public override bool IsLineInNode(int line)
    {
      SyntaxNode2 node=this.a8s().bbr();
      while (node != null)
      {
        if (node.a97().Y == line
          && !object.ReferenceEquals(node, this.a8s().bbr()))
          break;

        node=node.a9z(line, dyy);
        if (node != null)
        {
          if (node.a95().bv().Y == line && this.IsSpecialNodeType(node))
            return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Only one saved anchor is kept; a second push before a pop overwrites SavedAnchor.
    /// </summary>
    public override void PushAnchor()
    {
      base.PushAnchor();
      SavedAnchor=AnchorPoint;
    }
    
    /// <summary>
    /// With restore false, AnchorPoint keeps whatever the parse since the push left in it.
    /// </summary>
    public override void PopAnchor(bool restore)
    {
      base.PopAnchor(restore);
      if (restore)
        AnchorPoint=SavedAnchor;        
    }

    public override void ResetState()
    {
      base.ResetState();
      PendingNodes.Clear();
    }

    /// <summary>
    /// The order is reset, read, post-process, then flush, so queued nodes are inserted into the
    /// normalized tree, and the base class runs last.
    /// </summary>
    public override void Reparse()
    {
      this.ResetState();
      this.ReadStatement();

      this.PostProcessRoot();
      this.FlushPendingNodes();
            
      base.Reparse();
    }

    /// <summary>
    /// Clears the queue, then picks a routine by node kind, testing in this order: XML root, type
    /// 3, type 2, type node, type 1, then enclosing-node completion. FindTypeNode takes node by
    /// ref, so later branches see whatever node it leaves behind. FlushPendingNodes runs even when
    /// no node is found.
    /// </summary>
    public override bool ParseAtPoint(System.Drawing.Point position)
    {
      bool result=false;
            
      PendingNodes.Clear();
      SyntaxNode2 node=this.a8s().bbq(position, dyz);

      if (node != null)
      {
        if (CompletionResolver.IsXmlNode(node))
        {
          node=CompletionResolver.FindXmlRoot(node);
          result=(node != null ? this.ParseSelectionNode(node) : false);
        }
        else if (node.bad() == 3)
          result=this.ParsePatternNode(node);
        else if (node.bad() == 2)
          result=this.ParseSpanNode(node);
        else if (CompletionResolver.FindTypeNode(ref node, true))
          result=this.ParseTokenNode(node);
        else if (node.bad() == 1)
        {
          // A type-1 node is parsed through its type-2 child; without such a child the result is
          // false.
          SyntaxNode2 child=node.a9y(2);
          if (child != null)
            result=this.ParseSpanNode(child);
        }
        else
        {
          node=this.FindEnclosingNode(node, position);
          result=(node != null ? this.TryCompleteNode(node, position) : false);
        }
      }

      this.FlushPendingNodes();
      return result;
    }

    public override void ConfigureLineComment()
    {
      this.a8r(Literals.t);
    }

    public override void ConfigureOpenChars()
    {
      this.a81(Literals.ap.ToCharArray());
    }

    public override void ConfigureCloseChars()
    {
      this.a83(Literals.ar.ToCharArray());
    }

    public override void ConfigureQuoteChars()
    {
      this.a87(Literals.@as.ToCharArray());
    }

    /// <summary>
    /// Returns the negation of a applied to a80() and the characters of Literals.ap; a80() is also
    /// the set ClassifyChar checks.
    /// </summary>
    public override bool HasOpenChars()
    {
      return !this.a(this.a80(), Literals.ap.ToCharArray());
    }

    public override bool HasCloseChars()
    {
      return !this.a(this.a82(), Literals.ar.ToCharArray());
    }

    public override bool HasQuoteChars()
    {
      return !this.a(this.a86(), Literals.@as.ToCharArray());
    }

    /// <summary>
    /// This value is passed to each navigator that CreateNavigator builds.
    /// </summary>
    public override bool SupportsMultiline
    {
      get
      {
        return true;
      }
    }
    
    #endregion

    #region variables
    protected const int ParseDepthLimit=2;
    
    private DocCommentHighlighter buffer;    
    /// <summary>
    /// Written by ReadStatement and PopAnchor; read as an end point by ValidateNodePlacement,
    /// PostProcessRoot and ReportUnclosed.
    /// </summary>
    protected System.Drawing.Point AnchorPoint;
    protected System.Drawing.Point SavedAnchor;
    /// <summary>
    /// Nodes waiting for FlushPendingNodes; ResetState, ParseAtPoint and ParseSelectionNode empty
    /// it before it is used.
    /// </summary>
    protected NodeList PendingNodes;
    #endregion
  }

  /// <summary>
  /// Named on/off entry with an optional alias; the alias starts as String.Empty until set.
  /// </summary>
  internal class NamedOption : ISymbolEntry
  {
    #region init
    private bool isEnabled;
    private string name = String.Empty;
    private string alias = String.Empty;

    public NamedOption(string name, bool isEnabled)
    {
      this.name=name;
      this.isEnabled=isEnabled;
    }
    
    /// <summary>
    /// Prefers the alias unless it equals String.Empty. An alias set to null is not equal to
    /// String.Empty, so null is returned in that case.
    /// </summary>
    public string GetDisplayName()
    {
      return (this.alias != String.Empty ? this.alias : this.name);
    }

    public string Name
    {
      get
      {
        return this.name;
      }

      set
      {
        this.name = value;
      }
    }

    public string Alias
    {
      get
      {
        return this.alias;
      }

      set
      {
        this.alias = value;
      }
    }

    public bool IsEnabled
    {
      get
      {
        return this.isEnabled;
      }

      set
      {
        this.isEnabled = value;
      }
    }

    #endregion
  }

  /// <summary>
  /// All state is static, so every caller in the process shares the same four tables. Assemblies
  /// are recorded in loadedAssemblies, types by stripped name in typesByName, explicitly added
  /// types in typesByType, and, per namespace, the set of assemblies contributing to it.
  /// </summary>
  internal class TypeRegistry
    {
    #region implementation
    /// <summary>
    /// Drops everything from the first backtick in the full name of a generic type.
    /// "System.Collections.Generic.List`1" becomes "System.Collections.Generic.List", so a generic
    /// and a non-generic type with the same name share one key.
    /// </summary>
    protected static string GetTypeKey(System.Type type)
    {
      string key=type.FullName;
      
      if (type.IsGenericType)
      {
        int index=key.IndexOf('`');
        if (index >= 0)
          key=key.Substring(0, index);
      }

      return key;
    }
    
    /// <summary>
    /// A name already in typesByName (exact, case-sensitive key) is returned only if its assembly
    /// is in the list, else null, with no further search. Otherwise Type.GetType is tried, then
    /// each assembly in turn. Exceptions are swallowed, leaving whatever result was set.
    /// </summary>
    public static System.Object ResolveType(string name, System.Collections.IList assemblies, bool caseSensitive)
    {
      System.Object result=typesByName[name];
      
      if (result != null)
      {
        if (!assemblies.Contains(((System.Type)result).Assembly))
          return null;

        return result;
      }

      try 
      {
        result = System.Type.GetType(name, false, !caseSensitive);
        if (result == null)
          foreach (System.Reflection.Assembly assembly in assemblies)
          {
            result = assembly.GetType(name, false, !caseSensitive);
            // The loop stops at the first non-hidden match; if none is found, result holds what
            // the last assembly returned, which may be a hidden type or null.
            if (result != null && !IsHiddenType((System.Type)result))
              break;
          }
      }
      catch 
      {
      }

      return result;
    }

    /// <summary>
    /// Returns namespace names, not types: each namespace to which at least one of the given
    /// assemblies contributed, listed once.
    /// </summary>
    public static System.Collections.IList GetRegisteredTypes(System.Collections.IList assemblies)
    {
      System.Collections.IList result=new System.Collections.ArrayList();
      System.Collections.IDictionaryEnumerator enumerator=namespaceAssemblies.GetEnumerator();
        
      enumerator.Reset();
      while (enumerator.MoveNext())
      {
        System.Collections.Hashtable table=(System.Collections.Hashtable)enumerator.Value;

        foreach (System.Reflection.Assembly assembly in assemblies)
          if (table.Contains(assembly))
          {
            result.Add(enumerator.Key);
            break;
          }
      }

      return result;
    }
    
    /// <summary>
    /// Only typesByType is searched, and RegisterAssembly never adds to it; only RegisterTypeEntry
    /// calls with byType true do. Case is ignored when caseSensitive is false.
    /// </summary>
    public static int CollectNamespaceTypes(System.Collections.IList list, string ns, bool caseSensitive)
    {
      list.Clear();

      foreach (System.Type type in typesByType.Keys)
        if (String.Compare(type.Namespace, ns, !caseSensitive) == 0)
          list.Add(type);

      return list.Count;
    }

    /// <summary>
    /// A later type with the same stripped key replaces the earlier entry in typesByName.
    /// </summary>
    public static void RegisterTypeEntry(System.Type type, bool byType)
    {
      typesByName[TypeRegistry.GetTypeKey(type)]=type;
      if (byType)
        typesByType[type]=type;
    }

    /// <summary>
    /// Removes whichever type currently holds the stripped key in typesByName, plus this exact type
    /// from typesByType.
    /// </summary>
    public static void UnregisterType(System.Type type)
    {
      string key=TypeRegistry.GetTypeKey(type);
      
      if (typesByName.Contains(key))
        typesByName.Remove(key);
      
      if (typesByType.Contains(type))
        typesByType.Remove(type);
    }

    public static void AddAssemblyForNamespace(string ns, System.Reflection.Assembly assembly)
    {
      // Each namespace maps to a Hashtable used as a set, with the assembly as both key and value,
      // so adding the same assembly twice has no effect.
      System.Object entry=namespaceAssemblies[ns];
      System.Collections.Hashtable table=(entry != null 
        ? (System.Collections.Hashtable)entry : new System.Collections.Hashtable());
      
      table[assembly]=assembly;

      if (entry == null)
        namespaceAssemblies[ns]=table;        
    }
    
    public static void RemoveAssemblyForNamespace(string ns, System.Reflection.Assembly assembly)
    {
      System.Object entry=namespaceAssemblies[ns];
      
      if (entry != null)
      {
        System.Collections.Hashtable table=(System.Collections.Hashtable)entry;
        
        if (table.Contains(assembly))
          table.Remove(assembly);

        // Empty sets are removed, so GetRegisteredTypes never visits a namespace with no
        // assemblies.
        if (table.Count == 0)
          namespaceAssemblies.Remove(ns);
      }
    }

    /// <summary>
    /// Top-level public types pass. Nested types that are public, private, internal or protected
    /// are hidden, as are special-name types and names starting with "$$", "&lt;" or "__"; a type
    /// named "_Helper" still passes.
    /// </summary>
    public static bool IsHiddenType(System.Type type)
    {
      return
        type.IsSpecialName 
        || type.IsNotPublic 
        || type.IsNestedPublic 
        || type.IsNestedPrivate 
        || type.IsNestedAssembly 
        || type.IsNestedFamily
        || type.Name.StartsWith("$$")
        || type.Name.StartsWith("<")
        || type.Name.StartsWith("__");
    }

    public static void RegisterAssembly(System.Reflection.Assembly assembly)
    {
      if (loadedAssemblies.Contains(assembly))
        return;

      // The assembly is marked loaded before its types are read; if some types cannot be loaded,
      // the types that did load are still registered.
      loadedAssemblies[assembly]=assembly;

      try 
      {
        System.Type[] types;
        try
        {
          types = assembly.GetTypes();
        }
        catch (System.Reflection.ReflectionTypeLoadException e)
        {
          types = e.Types;
        }
        // On ReflectionTypeLoadException, Types holds null for each type that failed to load,
        // which is why nulls are skipped here.
        foreach (System.Type type in types)
          if (type != null && !TypeRegistry.IsHiddenType(type))
          {
            TypeRegistry.RegisterTypeEntry(type, false);
            
            if (type.Namespace != null && type.Namespace != String.Empty)
              TypeRegistry.AddAssemblyForNamespace(type.Namespace, assembly);
          }
      }
      catch 
      {
      }
    }
    
    public static void UnregisterAssembly(System.Reflection.Assembly assembly)
    {
      if (!loadedAssemblies.Contains(assembly))
        return;

      // Types whose names start with "_" or that have special names are skipped. If GetTypes
      // throws, no type is removed, but the assembly is still dropped from loadedAssemblies below.
      try 
      {
        foreach (System.Type type in assembly.GetTypes())
          if (!type.IsSpecialName && !type.Name.StartsWith("_"))
          {
            TypeRegistry.UnregisterType(type);
            
            if (type.Namespace != null && type.Namespace != String.Empty)
              TypeRegistry.RemoveAssemblyForNamespace(type.Namespace, assembly);
          }        
      }
      catch 
      {
      }

      loadedAssemblies.Remove(assembly);
    }
    #endregion

    #region public properties
    /// <summary>
    /// These properties return the live tables, so changes made through them affect every lookup
    /// above.
    /// </summary>
    public static System.Collections.Hashtable LoadedAssemblies
    {
      get
      {
        return TypeRegistry.loadedAssemblies;
      }
    }
    
    public static System.Collections.Hashtable TypesByName
    {
      get
      {
        return typesByName;
      }
    }
    
    public static System.Collections.Hashtable TypesByType
    {
      get
      {
        return typesByType;
      }
    }

    public static System.Collections.Hashtable NamespaceAssemblies
    {
      get
      {
        return TypeRegistry.namespaceAssemblies;
      }
    }
    #endregion

    #region variables
    private static System.Collections.Hashtable loadedAssemblies = new System.Collections.Hashtable();

    private static System.Collections.Hashtable typesByName = new System.Collections.Hashtable();
    private static System.Collections.Hashtable namespaceAssemblies = new System.Collections.Hashtable();
    private static System.Collections.Hashtable typesByType = new System.Collections.Hashtable();
    #endregion
  }

  internal class SubDescriptor : DefaultTooltipBuilder
  {
    #region init
    public SubDescriptor()
    {
    }

    public SubDescriptor(CompletionSink owner)
      : base(owner)
    {
    }
    #endregion
    
    #region override methods
    /// <summary>
    /// Used when GetSignature() is empty. With category "Sub", an empty type name, name "Foo" and
    /// label "(a, b)", the result is "Sub Foo (a, b)". A positive GetDepth() appends text formatted
    /// with CommonResources.ak.
    /// </summary>
    public override string GetSignatureText()
    {
      string text=this.GetSignature();

      if (text == null || text == String.Empty)
      {
        text=(this.GetCategory() + " " 
          + (this.GetTypeName() + " " + this.GetDisplayName()).Trim()
          + " " + this.GetLabel()).Trim();

        if (this.GetDepth() > 0)
          text += " " + String.Format(CommonResources.ak, this.GetDepth());
      }

      return text.Trim();
    }
    
    /// <summary>
    /// Falls back to building the list from the children's a62() text when the base label is empty.
    /// With children x and y, child index 1 and highlighting on, the result is "(x, " + Literals.ay
    /// + "y" + Literals.az + ")". A null children array gives an empty string; an empty array gives
    /// "()".
    /// </summary>
    public override string GetLabel(bool highlight)
    {
      string text=base.GetLabel(highlight);
      if (text != null && text != String.Empty)
        return text;

      text=String.Empty;
      if (this.GetChildren() != null)
      {
        if (this.GetOwner() != null)
          highlight &= this.GetOwner().cz();

        for (int i=0; i < this.GetChildren().Length; i++)
        {
          IParamDoc param=this.GetChildren()[i];
          string item=(i == this.GetChildIndex() && highlight 
            ? Literals.ay + param.a62() + Literals.az 
            : param.a62());

          text=(text != String.Empty ? text + ", " + item : item);
        }

        text = "(" + text + ")";
      }

      return text;
    }
    #endregion
  }

  internal class FunctionDescriptor : DefaultTooltipBuilder
  {
    #region init
    public FunctionDescriptor()
    {
    }

    public FunctionDescriptor(CompletionSink owner)
      : base(owner)
    {
    }
    #endregion
    
    #region override methods
    /// <summary>
    /// Rewrites each parameter's text from a60() modifiers, a6u() and a6w(). With a6u "count", a6w
    /// "Int32&amp;" and no modifiers, the trailing '&amp;' sets cg.e and gives "ByRef count As
    /// Int32". With "Optional ByVal" the result is "[ByVal count As Int32]". The flags stay local;
    /// only the text is stored with a63.
    /// </summary>
    public override void Reset()
    {
      if (this.GetChildren() != null)
      {
        foreach (IParamDoc param in this.GetChildren())
        {
          string modifiers=param.a60().ToLower();
          
          cg flags=param.a64();

          if (modifiers.IndexOf("byval") >= 0)
            flags |= cg.c;

          if (modifiers.IndexOf("byref") >= 0)
            flags |= cg.e;

          if (modifiers.IndexOf("optional") >= 0)
            flags |= cg.b;
          
          string text = param.a6u(), type = param.a6w();
          if (type != String.Empty)
          {
            if (type[type.Length-1] == '&')
            {
              type = type.Substring(0, (type.Length-1));
              flags |= cg.e;
            }

            text += (" As " + type);
          }

          // When cg.c and cg.e are both set, the ByVal prefix is used.
          if ((flags & cg.c) != 0) //by val
            text = ("ByVal " + text);
          else if ((flags & cg.d) != 0 || (flags & cg.e) != 0)//by ref,out
            text = ("ByRef " + text);
                    
          if ((flags & cg.b) != 0) //optional
            text = ("[" + text + "]");

          param.a63(text);
        }
      }
    }
    
    /// <summary>
    /// Unlike SubDescriptor, the label follows the name with no space. Category "Function", name
    /// "Max", label "(a, b)" and type "Integer" give "Function Max(a, b) As Integer".
    /// </summary>
    public override string GetSignatureText()
    {
      string text=this.GetSignature();

      if (text == null || text == String.Empty)
      {
        text = ((this.GetCategory() + " " + this.GetDisplayName() + " ").Trim()
          + this.GetLabel()).Trim();

        if (this.GetTypeName() != String.Empty)
          text += (" As " + this.GetTypeName());

        if (this.GetDepth() > 0)
          text += " " + String.Format(CommonResources.ak, this.GetDepth());
      }

      return text.Trim();
    }
    
    /// <summary>
    /// Builds the list the same way as SubDescriptor.GetLabel, with the current child wrapped in
    /// Literals.ay and Literals.az.
    /// </summary>
    public override string GetLabel(bool highlight)
    {
      string text=base.GetLabel(highlight);
      if (text != null && text != String.Empty)
        return text;

      text = String.Empty;
      if (this.GetChildren() != null)
      {
        if (this.GetOwner() != null)
          highlight &= this.GetOwner().cz();

        for (int i=0; i < this.GetChildren().Length; i++)
        {
          IParamDoc param=this.GetChildren()[i];
          string item=(i == this.GetChildIndex() && highlight 
            ? Literals.ay + param.a62() + Literals.az : param.a62());
          
          text=(text != String.Empty ? text + ", " + item : item);
        }

        text="(" + text + ")";
      }

      return text;
    }
    #endregion
  }

  internal class ClassDescriptor : DefaultTooltipBuilder
  {
    #region init
    public ClassDescriptor()
    {
    }

    public ClassDescriptor(CompletionSink owner)
      : base(owner)
    {
    }
    #endregion
    
    #region override methods
    /// <summary>
    /// Sets each parameter's text to the a60() modifiers and the a6u() name, then " : " and the
    /// a6w() type when that is not empty; "ref", "x" and "int" give "ref x : int".
    /// </summary>
    public override void Reset()
    {
      if (this.GetChildren() != null)
      {
        foreach (IParamDoc param in this.GetChildren())
        {
          string text = (param.a60() + " " + param.a6u()).Trim();
          
          if (param.a6w() != String.Empty)
            text += " : " + param.a6w();
          
          param.a63(text);
        }
      }
    }
    
    /// <summary>
    /// Category "class", name "Foo", an empty label and type name "Base" give "class Foo : Base". A
    /// null or empty type name adds nothing.
    /// </summary>
    public override string GetSignatureText()
    {
      string text=this.GetSignature();
      
      if (text == null || text == String.Empty)
      {
        text = ((this.GetCategory() + " " + this.GetDisplayName()).Trim()
          + " " + this.GetLabel()).Trim();

        if (this.GetTypeName() != null
          && this.GetTypeName() != String.Empty)
        {
          text += " : " + this.GetTypeName();
        }          
                  
        if (this.GetDepth() > 0)
          text += " " + String.Format(CommonResources.ak, this.GetDepth());
      }

      return text.Trim();
    }
    
    public override string GetLabel(bool highlight)
    {
      string text=base.GetLabel(highlight);

      if (text != null && text != String.Empty)
        return text;

      text=String.Empty;
      if (this.GetChildren() != null)
      {
        if (this.GetOwner() != null)
          highlight &= this.GetOwner().cz();

        for (int i=0; i < this.GetChildren().Length; i++)
        {
          IParamDoc param=this.GetChildren()[i];
          string item=(i == this.GetChildIndex() && highlight 
            ? Literals.ay + param.a62() + Literals.az : param.a62());

          text=(text != String.Empty ? text + ", " + item : item);
        }

        text="(" + text + ")";
      }

      return text;
    }
    #endregion
  }

    internal class SubDescriptorHost : ListMembersCollection
    {
		/// <summary>
		/// Each member is created with this collection as its owner, so the owner's cz() setting
		/// controls highlighting in the label.
		/// </summary>
		public override TooltipBuilder CreateMember()
		{
			return new SubDescriptor(this);
		}
    }

    internal class FunctionDescriptorHost : ListMembersCollection
    {
		/// <summary>
		/// Produces FunctionDescriptor members, so parameters are shown in the " As type" form.
		/// </summary>
		public override TooltipBuilder CreateMember()
		{
			return new FunctionDescriptor(this);
		}
    }
    
    internal class SubDescriptorSource : RootListMembers
    {
		/// <summary>
		/// Same as SubDescriptorHost, but for a RootListMembers source.
		/// </summary>
		public override TooltipBuilder CreateMember()
		{
			return new SubDescriptor(this);
		}
	}

	internal class FunctionDescriptorSource : RootListMembers
	{
		/// <summary>
		/// Same as FunctionDescriptorHost, but for a RootListMembers source.
		/// </summary>
		public override TooltipBuilder CreateMember()
		{
			return new FunctionDescriptor(this);
		}
	}
}
