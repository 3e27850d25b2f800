using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;

namespace Devart.Shell.Common.Utils
{
  /// <summary>
  /// Helpers of the editors' find and replace (TextEditorBase.MultiReplace) and of the rename refactoring (ReplaceInFiles).
  /// </summary>
  public class FindReplaceUtils
  {
    /// <summary>
    /// Replaces each span with its text, the last span in the text first, so that the spans
    /// before it keep their places. A span that already holds its text is left alone. The caret
    /// is moved with the edits: after a replaced span it shifts by the change, inside one it keeps
    /// its column from the span's start as far as the new text reaches.
    /// </summary>
    public static void MultiReplace(Func<Point, Point, string> getText, Func<Point, Point, string, bool> replaceText,
      ref Point position, IEnumerable<KeyValuePair<TextSpan, string>> items)
    {
      if (getText == null)
        throw new ArgumentNullException("getText");
      if (replaceText == null)
        throw new ArgumentNullException("replaceText");
      if (items == null)
        return;
      List<KeyValuePair<TextSpan, string>> ordered = items
        .OrderByDescending(item => item.Key.Start.Y)
        .ThenByDescending(item => item.Key.Start.X)
        .ToList();
      foreach (KeyValuePair<TextSpan, string> item in ordered)
      {
        Point start = item.Key.Start;
        Point end = item.Key.End;
        string text = item.Value ?? string.Empty;
        if (getText(start, end) == text)
          continue;
        if (!replaceText(start, end, text))
          continue;
        position = MovePoint(position, start, end, text);
      }
    }

    /// <summary>
    /// Writes texts[i] over addresses[i], document by document: in the document's editor where it is open (or, with
    /// openDocuments, is opened now), else in the file on disk, kept in its encoding. With saveDocuments an edited
    /// open document is saved.
    /// </summary>
    public static void ReplaceInFiles(ICollection<ITextAddress> addresses, ICollection<string> texts, bool openDocuments, bool saveDocuments)
    {
      if (addresses == null)
        throw new ArgumentNullException("addresses");
      if (texts == null || texts.Count != addresses.Count)
        throw new ArgumentException("One text is needed for each address.", "texts");
      var pairs = addresses.Zip(texts, (address, text) => new { address, text });
      foreach (var group in pairs.GroupBy(pair => pair.address.Moniker, StringComparer.OrdinalIgnoreCase))
      {
        var items = group.Select(pair => new KeyValuePair<TextSpan, string>(pair.address.TextSpan, pair.text)).ToList();
        IDocument document = ServiceManager.Documents.FindDocument(group.Key);
        if (document == null && openDocuments)
          document = ServiceManager.Documents.CreateDocument(group.Key, "Code", Guid.Empty, false, null, null, null);
        ITextEditor editor = document == null || document.Window == null ? null : document.Window.ActiveView.Control as ITextEditor;
        if (editor != null)
        {
          Point caret = editor.CaretPosition;
          editor.StartCompoundAction(string.Empty);
          MultiReplace((start, end) => editor.GetSpanText(new TextSpan(start, end)), editor.ReplaceText, ref caret, items);
          editor.FinishCompoundAction();
          editor.CaretPosition = caret;
          if (saveDocuments)
            document.Save();
        }
        else if (File.Exists(group.Key))
          ReplaceInFile(group.Key, items);
      }
    }

    /// <summary>Replaces the spans (column in X, line in Y) in the file's text, as MultiReplace does in an editor.</summary>
    private static void ReplaceInFile(string fileName, IEnumerable<KeyValuePair<TextSpan, string>> items)
    {
      Encoding encoding = FileUtils.GetFileEncoding(fileName);
      string original = File.ReadAllText(fileName, encoding);
      List<int> lineStarts = new List<int> { 0 };
      for (int i = 0; i < original.Length; i++)
        if (original[i] == '\n' || (original[i] == '\r' && (i + 1 == original.Length || original[i + 1] != '\n')))
          lineStarts.Add(i + 1);
      Func<Point, int> offset = point => Math.Min(original.Length, lineStarts[Math.Min(point.Y, lineStarts.Count - 1)] + point.X);
      StringBuilder text = new StringBuilder(original);
      Point position = Point.Empty;
      // The spans are replaced from the last one, so the offsets of the text before each stay those of the original.
      MultiReplace((start, end) => text.ToString(offset(start), offset(end) - offset(start)),
        (start, end, value) => { text.Remove(offset(start), offset(end) - offset(start)).Insert(offset(start), value); return true; },
        ref position, items);
      File.WriteAllText(fileName, text.ToString(), encoding);
    }

    /// <summary>Where a point stands after the text from start to end is replaced by text.</summary>
    private static Point MovePoint(Point point, Point start, Point end, string text)
    {
      string[] lines = text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
      int lastLength = lines[lines.Length - 1].Length;
      Point newEnd = lines.Length == 1
        ? new Point(start.X + lastLength, start.Y)
        : new Point(lastLength, start.Y + lines.Length - 1);
      if (Compare(point, start) <= 0)
        return point;
      if (Compare(point, end) >= 0)
      {
        if (point.Y == end.Y)
          return new Point(newEnd.X + point.X - end.X, newEnd.Y);
        return new Point(point.X, point.Y + newEnd.Y - end.Y);
      }
      if (point.Y == start.Y && lines.Length == 1)
        return new Point(Math.Min(point.X, newEnd.X), start.Y);
      return newEnd;
    }

    private static int Compare(Point a, Point b)
    {
      return a.Y != b.Y ? a.Y.CompareTo(b.Y) : a.X.CompareTo(b.X);
    }
  }
}
