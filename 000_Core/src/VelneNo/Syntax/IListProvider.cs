using System.Collections;
using System.Drawing;

namespace VelneNo.Syntax
{
  /// <summary>
  /// The lexer's list and hint provider (QC's ListBuilder; RegexLexerBase's formatter, alias cj):
  /// resolves what stands at a point of the parsed runs, fills member lists for completion,
  /// hover and tooltips, and raises object/text requests to the host.
  /// </summary>
  internal interface IListProvider
  {
    object ResolveDefault(string text, HighlightRun run, Point position);

    object RaiseObjectRequest(HighlightRun run, Point position, object target, string name, out RequestKind kind);

    string RaiseTextRequest(IListMembers members, HighlightRun run, object target, string name, bool full);

    object GetHoverInfo(string text, HighlightRun run, ref string name, ref Point start, ref Point end, out RequestKind kind);

    object GetTooltipInfo(string text, HighlightRun run, ref string name, ref Point start, ref Point end, out RequestKind kind);

    object GetSelectionRange(string text, HighlightRun run, ref string name, ref Point start, ref Point end, out int index, out int count, out RequestKind kind);

    void BuildList(HighlightRun run, Point position, IListMembers members, object target, string name, RequestKind kind, ref int index);

    void PrepareEntries(IListMembers members, object target, string name, RequestKind kind);

    void RebuildFrom(IListMembers members, object target, string name, int index, RequestKind kind);

    object ResolveAtPoint(string text, HighlightRun run, Point position);

    int FillSingle(HighlightRun run, ElementList list);

    void AddChild(INodeTracker child);

    bool RemoveChild(INodeTracker child);

    void AddFlag(string name, bool value);

    bool RemoveFlag(string name);

    INodeList FindItem(string name);

    bool GetEnabled();

    void SetEnabled(bool value);

    bool IsRoot();

    INodeTracker GetOwner();

    IList GetChildren();

    Hashtable GetFlags();

    void AddObjectRequest(ObjectRequestEventHandler handler);

    void RemoveObjectRequest(ObjectRequestEventHandler handler);

    void AddTextRequest(TextRequestEventHandler handler);

    void RemoveTextRequest(TextRequestEventHandler handler);
  }
}
