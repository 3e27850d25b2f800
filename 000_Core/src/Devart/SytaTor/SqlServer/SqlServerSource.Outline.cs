using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Devart.Shell;
using VelneNo.Editor.TextSource;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// The source as the document outline (ConnectedDocument.GetOutline takes the editor's source as its IOutline):
  /// the script, under it its statements (the batches between GO lines, each shown by its first line); the one at
  /// the caret is active, and a node moves the caret to its statement. An edit of the lines raises OutlineChanged.
  /// </summary>
  internal partial class SqlServerSource : IOutline
  {
    private OutlineChangedEventHandler outlineChanged;
    private ITextSourceEventsProvider outlineEvents;
    private OutlineStatement outlineRoot;

    /// <summary>The editors' shared text (the lines the lexer reads belong to it); null while no editor holds the source.</summary>
    private ITextSource EditorText
    {
      get
      {
        CustomTextStrings strings = this.lexer.Strings as CustomTextStrings;
        return strings != null ? strings.Source : null;
      }
    }

    public string Name
    {
      get { return "SqlScript"; }
    }

    /// <summary>The script read again from the lines.</summary>
    public IOutlineNode Root
    {
      get
      {
        this.Parse();
        int last = this.lexer.Strings == null ? 0 : Math.Max(this.lexer.Strings.Count - 1, 0);
        string line = this.Line(last);
        string name = string.IsNullOrEmpty(this.Moniker) ? "Script" : Path.GetFileName(this.Moniker);
        this.outlineRoot = new OutlineStatement(null, name, new TextSpan(0, 0, line == null ? 0 : line.Length, last));
        foreach (TextSpan span in this.contours)
          this.outlineRoot.Nodes.Add(new OutlineStatement(this.outlineRoot, this.Line(span.Start.Y).Trim(), span));
        return this.outlineRoot;
      }
    }

    /// <summary>The statement that holds the caret, else the script.</summary>
    public IOutlineNode ActiveNode
    {
      get
      {
        OutlineStatement root = this.outlineRoot ?? (OutlineStatement)this.Root;
        ITextSource text = this.EditorText;
        if (text == null)
          return root;
        foreach (IOutlineNode node in root.Nodes)
          if (node.TextSpan.Start.Y <= text.Position.Y && text.Position.Y <= node.TextSpan.End.Y)
            return node;
        return root;
      }
    }

    public bool Navigate(IOutlineNode node)
    {
      return this.Navigate(node, false);
    }

    public bool Navigate(IOutlineNode node, bool activate)
    {
      ITextSource text = this.EditorText;
      if (node == null || node.TextSpan == null || text == null)
        return false;
      Point start = node.TextSpan.Start;
      text.Position = start;
      if (text.ActiveEdit != null)
      {
        text.ActiveEdit.MakeVisible(start, true);
        Control edit = text.ActiveEdit as Control;
        if (activate && edit != null)
          edit.Focus();
      }
      return true;
    }

    public void Synchronize(IOutlineNode node)
    {
      this.Navigate(node, false);
    }

    /// <summary>Raised (delayed, as typing goes on) when the editor's lines change.</summary>
    public event OutlineChangedEventHandler OutlineChanged
    {
      add
      {
        if (this.outlineChanged == null && this.EditorText != null)
        {
          this.outlineEvents = ((CustomTextStrings)this.lexer.Strings).Events;
          this.outlineEvents.Changed += this.OutlineLinesChanged;
        }
        this.outlineChanged += value;
      }
      remove
      {
        this.outlineChanged -= value;
        if (this.outlineChanged == null && this.outlineEvents != null)
        {
          this.outlineEvents.Changed -= this.OutlineLinesChanged;
          this.outlineEvents = null;
        }
      }
    }

    public event OutlineChangingEventHandler OutlineChanging { add { } remove { } }

    private void OutlineLinesChanged(object sender, EventArgs e)
    {
      this.IsDirty = true;
      OutlineChangedEventHandler handlers = this.outlineChanged;
      if (handlers != null)
        handlers(this.outlineRoot, true);
    }

    /// <summary>The script or one of its statements.</summary>
    private class OutlineStatement : IOutlineNode
    {
      private readonly List<IOutlineNode> nodes = new List<IOutlineNode>();

      public OutlineStatement(IOutlineNode parent, string text, TextSpan span)
      {
        this.Parent = parent;
        this.Text = text;
        this.TextSpan = span;
      }

      public string Text { get; private set; }

      public int ImageIndex
      {
        get { return -1; }
      }

      public bool Visible
      {
        get { return true; }
      }

      public bool HasChildren
      {
        get { return this.nodes.Count > 0; }
      }

      public IOutlineNode Parent { get; private set; }

      public IList<IOutlineNode> Nodes
      {
        get { return this.nodes; }
      }

      public TextSpan TextSpan { get; private set; }

      public VisibilityState Visibility
      {
        get { return VisibilityState.Visible; }
      }
    }
  }
}
