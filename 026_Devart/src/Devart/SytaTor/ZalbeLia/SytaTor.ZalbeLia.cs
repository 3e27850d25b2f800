/*
 * Keeps a tree of events, each paired with its controllers, and walks it with one cursor in
 * depth-first pre-order; new events attach as children of the node under the cursor, and nodes can
 * carry named properties. A version counter is bumped on every reset. The same namespace holds a
 * result pair for context updates, a base context helper whose virtual members decide when syntax
 * and code context must be detected again, and a holder for the state of one context-processing
 * pass.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.Shell;


namespace Devart.SytaTor.ZalbeLia
{
  #region EventsChain

  /// <summary>
  /// The first AddEvent only sets the root, and the cursor stays null until MoveNextEvent moves it
  /// there; later adds need a positioned cursor. Example: AddEvent(A), MoveNextEvent gives A,
  /// AddEvent(B), AddEvent(C) make B and C children of A; MoveNextEvent then gives B, then C
  /// through B's sibling link, then returns false.
  /// </summary>
  public class EventsChain
  {
    #region Nested

    /// <summary>
    /// A tree node that links to its parent and next sibling as well as its children, so traversal
    /// needs no index lookups.
    /// </summary>
    [DefaultMember("Item")]
    class EventNode
    {
      private ZalbeLiaEventArgs sqlEvent;
      /// <summary>
      /// Stays null until the first AddChild, so a node never holds an empty list.
      /// </summary>
      private List<EventNode> children;
      private IEnumerable<IZalbeLiaController> controllers;
      private Dictionary<string, object> properties;
      private EventNode parent;
      /// <summary>
      /// Set only by the parent's AddChild when a later child is appended; the last child's link
      /// stays null.
      /// </summary>
      private EventNode nextSibling;

      [MethodImpl(MethodImplOptions.NoInlining)]
      public EventNode(IEnumerable<IZalbeLiaController> controllers, ZalbeLiaEventArgs sqlEvent)
      {
        this.controllers = controllers;
        this.sqlEvent = sqlEvent;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      public ZalbeLiaEventArgs GetEvent()
      {
        return sqlEvent;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      public IEnumerable<IZalbeLiaController> GetControllers()
      {
        return controllers;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      public EventNode GetParent()
      {
        return parent;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      private void SetParent(EventNode node)
      {
        parent = node;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      public EventNode GetNextSibling()
      {
        return nextSibling;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      private void SetNextSibling(EventNode node)
      {
        nextSibling = node;
      }
      /// <summary>
      /// Returns -1, not 0, for a node that never received a child; otherwise the count is at least
      /// 1.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      public int GetChildCount()
      {
        if (children == null)
          return -1;

        return children.Count;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      public EventNode GetChild(int index)
      {
        int count = GetChildCount();
        // Rejects indexes on a childless node or past the end; a negative index is left to the
        // List indexer, which also throws.
        if (count < 0 || count <= index)
          throw new ArgumentOutOfRangeException(string.Format(CultureInfo.CurrentCulture, "Index = {0}, Count = {1}", index, count));

        return children[index];
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void AddChild(EventNode node)
      {
        if (children == null)
          children = new List<EventNode>();

        // Links the old last child to the new one before appending, so sibling order matches
        // insertion order.
        if (children.Count > 0)
          children[children.Count - 1].SetNextSibling(node);

        children.Add(node);

        // The parent link lets MoveNextEvent climb back up once a subtree is finished.
        node.SetParent(this);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      public object GetProperty(string name, object defaultValue)
      {
        object value;
        // Before any SetProperty call the dictionary does not exist, so every lookup returns the
        // default.
        if (properties == null || !properties.TryGetValue(name, out value))
          return defaultValue;

        return value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void SetProperty(string name, object value)
      {
        if (properties == null)
          properties = new Dictionary<string, object>(2);

        properties[name] = value;
      }
    }
    #endregion

    EventNode root;
    EventNode current;
    /// <summary>
    /// Starts at 0 and is changed only by Reset.
    /// </summary>
    uint version;

    /// <summary>
    /// After the last node it returns false and leaves the cursor where it was, so repeated calls
    /// keep returning false until a child is added under it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool MoveNextEvent()
    {
      bool moved = true;
      if (current == null)
      {
        // An unstarted cursor moves to the root; an empty chain reports no move.
        if (root != null)
          current = root;
        else
          moved = false;
      }
      else if (current.GetChildCount() > 0)
      {
        current = current.GetChild(0);
      }
      else
      {
        // Checks the current node's own sibling first, then climbs parent by parent until an
        // ancestor has a next sibling. The root is never anyone's child, so reaching it ends the
        // walk.
        EventNode node = current;
        while (node != null)
        {
          if (node.GetNextSibling() != null)
          {
            node = node.GetNextSibling();
            break;
          }
          node = node.GetParent();
        }
        if (node != null)
          current = node;
        else
          moved = false;
      }

      return moved;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddEvent(IEnumerable<IZalbeLiaController> controllers, ZalbeLiaEventArgs sqlEvent)
    {
      EventNode node = new EventNode(controllers, sqlEvent);
      if (root == null)
      {
        root = node;
        return;
      }
      // The root exists but MoveNextEvent has not yet positioned the cursor, so there is no node
      // to attach to.
      if (current == null)
        throw new InvalidOperationException(sqlEvent == null ? "Event is NULL" : string.Format(CultureInfo.CurrentCulture, "Event '{0}' couldn't be added", sqlEvent.EventId));
      current.AddChild(node);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Reset()
    {
      root = null;
      current = null;
      // Wraps from UInt32.MaxValue to 1, skipping 0, so 0 is seen only before the first Reset.
      version = version == UInt32.MaxValue ? (uint)1 : version + (uint)1;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ZalbeLiaEventArgs GetParentEvent()
    {
      // Returns null both before traversal starts and while the cursor is on the root.
      if (current == null || current.GetParent() == null)
        return null;
      return current.GetParent().GetEvent();
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public object GetParentEventProperty(string properyName, object defaultValue)
    {
      // Reads from the parent's properties, so a value a node stored with SetCurrentEventProperty
      // can be seen by its children once the cursor moves down to them.
      if (current == null || current.GetParent() == null)
        return defaultValue;
      return current.GetParent().GetProperty(properyName, defaultValue);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetCurrentEventProperty(string properyName, object value)
    {
      // Ignored silently when the cursor is not positioned.
      if (current != null)
        current.SetProperty(properyName, value);
    }

    public ZalbeLiaEventArgs CurrentEvent
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        if (current == null)
          return null;

        return current.GetEvent();
      }
    }
    public IEnumerable<IZalbeLiaController> CurrentControllers
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        if (current == null)
          return null;

        return current.GetControllers();
      }
    }
    public bool CurrentIsRoot
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // Also true when both are null, that is, for an empty or freshly reset chain.
        return (root == current);
      }
    }
    public uint Version
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return version;
      }
    }
  }
  #endregion

  #region UpdateContextResult
  /// <summary>
  /// Pairs the updated context with a flag saying whether it changed.
  /// </summary>
  public class UpdateContextResult
  {
    private bool contextChanged;
    private EntireContext context;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public UpdateContextResult(bool contextChanged, EntireContext context)
    {
      this.ContextChanged = contextChanged;
      this.Context = context;
    }
    public bool ContextChanged
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return contextChanged; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      private set { contextChanged = value; }
    }
    public EntireContext Context
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return context; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      private set { context = value; }
    }
  }
  #endregion

  #region ContextHelperBase

  /// <summary>
  /// Default helper that derived helpers override; its checks compare new results against the
  /// controller's CurrentContext.
  /// </summary>
  public abstract class ContextHelperBase : IContextHelper
  {
    protected IZalbeLiaController controller;
    protected ISchemaObjectNameConverter nameConverter;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ContextHelperBase(IZalbeLiaController controller, ISchemaObjectNameConverter nameConverter)
    {
      this.controller = controller;
      this.nameConverter = nameConverter;
    }
    public abstract IContextDetectorState CreateState(LanguageService.ISyntaxSchema syntaxSchema);
    /// <summary>
    /// Uses the start of the first token's Item1 when one exists; otherwise falls back to
    /// relativePoint unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected Point GetCutOffset(ComplexIdentifierStateBase complexState, Point relativePoint)
    {
      Point point = relativePoint;
      var tokens = complexState.Tokens;
      if (tokens != null && tokens.Count > 0)
      {
        var token = tokens[0].Item1;
        if (token != null)
          point = token.Start;
      }
      return point;
    }
    #region Virtual

    public virtual bool NeedCutTextToPosition
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return false; }
    }
    public virtual bool IncludeStatementBorders
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return false; }
    }
    public virtual bool GetTokenAfterEnd
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return false; }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual bool PreUpdateCheck(Point position)
    {
      return true;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual EntireContext CreateCustomContext(Point position, IZalbeLiaEnvironmentDescriptor environment)
    {
      return null;
    }
    /// <summary>
    /// Compares the four edges by value; two nulls count as equal, while one null against a span
    /// does not.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool SpansEqual(TextSpan first, TextSpan second)
    {
      if (first == null && second == null)
        return true;

      if (first != null &&
          second != null &&
          first.Bottom == second.Bottom &&
          first.Top == second.Top &&
          first.Right == second.Right &&
          first.Left == second.Left)
        return true;

      return false;
    }
    /// <summary>
    /// Detection is needed when no context exists yet, the caret position differs, or the statement
    /// span changed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual bool NeedDetectSyntaxContext(TextSpan span, Point position)
    {
      return (controller.CurrentContext == null ||
              controller.CurrentContext.Position != position ||
              !(SpansEqual(controller.CurrentContext.StatementSpan, span)));
    }
    /// <summary>
    /// Drops afterEnd and forwards to the shorter overload.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint, LanguageService.Lexer.IToken afterEnd, IDbLanguageService languageService, out Point cutOffset, bool cutToOffset)
    {
      return CreateSyntaxContext(state, relativePoint, languageService, out cutOffset, cutToOffset);
    }
    /// <summary>
    /// The base gives no syntax context and an empty cut offset; derived helpers supply real
    /// detection.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint, IDbLanguageService languageService, out Point cutOffset, bool cutToOffset)
    {
      cutOffset = Point.Empty;
      return null;
    }
    /// <summary>
    /// A null new syntax context never triggers code detection; otherwise it is skipped only when
    /// the existing syntax context starts at the same point.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual bool NeedDetectCodeContext(ISyntaxContext newSyntax)
    {
      return (newSyntax != null) &&
             (controller.CurrentContext == null ||
              controller.CurrentContext.SyntaxContext == null ||
              controller.CurrentContext.SyntaxContext.Start != newSyntax.Start);
    }
    /// <summary>
    /// Only a CodeContextUpdated status counts as a change; the syntax and code arguments are not
    /// examined here.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual bool IsContextChanged(ISyntaxContext newSyntax, ICodeContext newCode, ContextStatus status)
    {
      return (status == ContextStatus.CodeContextUpdated);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void CheckContextSuppressed(LanguageService.Lexer.IToken token, LanguageService.Lexer.IToken previousToken, RelativePosition caretPosition)
    {
    }
    #endregion
    /// <summary>
    /// Not virtual: the code context is reset exactly when no syntax context was found.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool ResetCodeContext(ISyntaxContext newSyntax)
    {
      return (newSyntax == null);
    }
  }
  #endregion

  #region Data

  /// <summary>
  /// Status, Context, RelativePosition and CutOffset are public mutable fields that start at their
  /// default values.
  /// </summary>
  public class ContextProcessData
  {
    private IZalbeLiaController controller;
    private Point absolutePosition;
    private IContextHelper helper;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ContextProcessData(IZalbeLiaController controller, Point absolutePosition)
    {
      this.controller = controller;
      this.absolutePosition = absolutePosition;
      // Captured once here, so Helper keeps returning this instance even if the controller's
      // ContextHelper later changes.
      helper = controller.ContextHelper;
    }
    public IZalbeLiaController Controller
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return controller; }
    }
    public Point AbsolutePosition
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return absolutePosition; }
    }
    public IContextHelper Helper
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return helper; }
    }

    public ContextStatus Status;
    public EntireContext Context;
    public Point RelativePosition;
    public Point CutOffset;
  }
  #endregion
}
