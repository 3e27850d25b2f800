using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Devart.Shell.Vs
{
  /// <summary>
  /// Represents the language service preferences for a specific language.
  /// </summary>
  public class EditorLangPreferences
  {
    /// <summary>
    /// Represents an value indicating wether the regions should be processed in the source file.
    /// </summary>
    public bool ProcessRegions;
    /// <summary>
    /// Represents an value indicating wether the Navigation Bar is shown in the source file.
    /// </summary>
    public bool ShowNavigationBar;
  }

  /// <summary>
  /// Inherits Microsoft.VisualStudio.Package.Source, so that the source file responds to events in the same manner as if it is written for Visual Studio.
  /// </summary>
  public class TextSource : Microsoft.VisualStudio.Package.Source
  {
    /// <summary>
    /// This is the language-neutral source attached to the text buffer as user data. It may be
    /// null, in which case dirty tracking affects only the base class.
    /// </summary>
    private Devart.Shell.LanguageService.ISource langSource;

    /// <summary>
    /// Initializes a new instance of the TextSource class.
    /// </summary>
    /// <param name="service"></param>
    /// <param name="textLines">IVsTextLines interface of the source.</param>
    /// <param name="colorizer"></param>
    public TextSource(BaseLanguageService service, IVsTextLines textLines, Colorizer colorizer)
      : base(service, textLines, colorizer)
    {
      //get source object stored in the text buffer user data
      langSource = (Devart.Shell.LanguageService.ISource)VsHelper.GetUserData(textLines, CommandSet.SourceDataKey);
      if (langSource != null)
      {
        //bind lexer strings to the text buffer
        Devart.Shell.LanguageService.ICodeLexer lexer = langSource.Lexer;
        if (lexer != null)
          lexer.Strings = new StringList(textLines);
        // A lexer stored separately under LexerDataKey is also bound to the buffer, so both lexers
        // read the same lines.
        lexer = VsHelper.GetUserData(textLines, CommandSet.LexerDataKey) as Devart.Shell.LanguageService.ICodeLexer;
        if (lexer != null)
          lexer.Strings = new StringList(textLines);
      }
    }

    /// <summary>
    /// Parses the code and returns a ParseRequest object containing the code information.
    /// </summary>
    /// <returns>Returns built info.</returns>
    public override Microsoft.VisualStudio.Package.ParseRequest BeginParse()
    {
      ParseRequest ret = null;
      try
      {
        // A parse is started through MethodTip at line 0, index 0 with an empty token. This
        // re-parses the attached source only when no method tip is currently displayed.
        ret = MethodTip(LanguageService.LastActiveTextView, 0, 0, new TokenInfo());
        return ret;
      }
      catch (Exception ex)
      {
        // Exceptions are reported and swallowed, and null is returned as "no parse request".
        ServiceManager.HandleException(this, ex);
      }
      return null;
    }

    /// <summary>
    /// Indicates whether the source is realy dirty.
    /// </summary>
    public override bool IsDirty
    {
      set
      {
        // The attached source's dirty flag is set before the base flag, so both stay in step.
        // MethodTip clears both through this setter after a parse.
        if (langSource != null)
          langSource.IsDirty = value;
        base.IsDirty = value;
      }
    }

    /// <summary>
    /// Processes hidden regions managed by the Visual Studio editor engine.
    /// </summary>
    /// <param name="allRegions"></param>
    public override void ProcessHiddenRegions(ArrayList allRegions)
    {
      if (!OutliningEnabled)
        return;

      ArrayList newHiddenRegion = allRegions;
      IVsHiddenTextSession hiddenSession = GetHiddenTextSession();
      IVsEnumHiddenRegions regionsEnum;
      TextSpan[] tsHiddenText = new TextSpan[1];
      tsHiddenText[0] = this.GetDocumentSpan();
      hiddenSession.EnumHiddenRegions((uint)FIND_HIDDEN_REGION_FLAGS.FHR_ALL_REGIONS, 25, tsHiddenText, out regionsEnum);

      uint NumberFound;
      IVsHiddenRegion[] hiddenRegion = new IVsHiddenRegion[1];

      int regionsDeleted = 0;
      int regionsKept = 0;
      int regionsDeferred = 0;
      TextSpan[] span = new TextSpan[1];
      int currNewRgn = 0;

      // Note that since all of the spans are sorted coming in, the currentAlreadyExisting list and span
      // list are also going to be sorted.
      ArrayList currentAlreadyExisting = new ArrayList();
      ArrayList spans = new ArrayList();

      // Existing regions are placed in order of start position. Each one goes after the last
      // region that starts before it, so both lists stay sorted in the same order.
      while (regionsEnum.Next(1, hiddenRegion, out NumberFound) == VSConstants.S_OK && NumberFound == 1)
      {
        hiddenRegion[0].GetSpan(span);
        TextSpan hiddenRegionSpan = span[0];

        int i = spans.Count - 1;
        for (; i >= 0; --i)
        {
          TextSpan s = (TextSpan)spans[i];
          if (TextSpanHelper.StartsAfterStartOf(hiddenRegionSpan, s))
            break;
        }
        spans.Insert(i + 1, hiddenRegionSpan);
        currentAlreadyExisting.Insert(i + 1, hiddenRegion[0]);
      }

      NewHiddenRegion newRgn = (currNewRgn < newHiddenRegion.Count) ? (NewHiddenRegion)newHiddenRegion[currNewRgn] : default(NewHiddenRegion);
      for (int i = 0, n = currentAlreadyExisting.Count; i < n; ++i)
      {
        IVsHiddenRegion prevCookie = (IVsHiddenRegion)currentAlreadyExisting[i];
        TextSpan currSpan = (TextSpan)spans[i];

        // Scan past new regions that come before the currently existing region. These will get added later.
        while (newRgn.tsHiddenText.iStartLine < currSpan.iStartLine)
        {
          if (++currNewRgn >= newHiddenRegion.Count)
          {
            newRgn = default(NewHiddenRegion);
            break;
          }

          newRgn = (NewHiddenRegion)newHiddenRegion[currNewRgn];
        }

        if (TextSpanHelper.IsSameSpan(newRgn.tsHiddenText, currSpan) == true)
        {
          // This matches a region that already exists; don't add it to the list; don't whack the current one.
          // This will get the default collapse status instead of the one at init. Ok by spec.
          // Remove it so it won't be added below.
          ++regionsKept;
          // Removing at currNewRgn means the next new region moves into this index, so the index
          // does not advance.
          newHiddenRegion.RemoveAt(currNewRgn);
          if (currNewRgn >= newHiddenRegion.Count)
            newRgn = default(NewHiddenRegion);
          else
            newRgn = (NewHiddenRegion)newHiddenRegion[currNewRgn];
        }
        else
        {
          // got to a region in the buffer we weren't expecting: this region has changed or gone away.
          ++regionsDeleted;
          // A region is invalidated when it no longer matches any new region exactly, whether it
          // changed or is gone.
          prevCookie.Invalidate((uint)CHANGE_HIDDEN_REGION_FLAGS.chrNonUndoable);
        }
      }
      // Start a batch add for the new regions being added. Queue them up.
      // The batches are limited by the maximum region time, so this thread is not stalled.
      uint requestStartTime = (uint)System.Environment.TickCount;
      int newRegionCount = newHiddenRegion.Count;
      if (newRegionCount > 0)
      {
        int MaxSize = (int)this.LanguageService.Preferences.MaxRegionTime;
        const int MaxRegionBatch = 1000;
        NewHiddenRegion[] hiddenRegions = new NewHiddenRegion[MaxRegionBatch];
        uint currentRequestTime = (uint)(System.Environment.TickCount);
        int i = 0;
        // The elapsed time is taken in either direction from unsigned tick counts, which keeps it
        // bounded when TickCount wraps. Batches stop once MaxRegionTime milliseconds have passed,
        // and any remaining regions are not added.
        for (; i < newRegionCount && ((currentRequestTime > requestStartTime) ? (currentRequestTime - requestStartTime) : (requestStartTime - currentRequestTime)) <= MaxSize; currentRequestTime = (uint)(System.Environment.TickCount))
        {
          int newRgnsQueued = 0;

          // At most 1000 regions are queued per AddHiddenRegions call.
          for (; i < newRegionCount && newRgnsQueued < MaxRegionBatch; ++i, ++newRgnsQueued)
          {
            newRgn = (NewHiddenRegion)newHiddenRegion[i];
            // Check to make sure it is valid.
            if (TextSpanHelper.ValidSpan(this, newRgn.tsHiddenText) == false)
              break;

            hiddenRegions[newRgnsQueued] = newRgn;
            ++regionsDeferred;
          }
          // Flush it out.
          if (hiddenSession.AddHiddenRegions((uint)CHANGE_HIDDEN_REGION_FLAGS.chrNonUndoable,
                              newRgnsQueued,
                              hiddenRegions,
                              null) < 0)
          {
            // failure
            break;
          }
        }
      }
      // No cleanup for the timed out case since we can safely cancel in the middle of our work.
      ComUtils.ReleaseObject(regionsEnum);
    }

    /// <summary>
    /// Returns the comment information for the language service.
    /// </summary>
    /// <returns></returns>
    public override Microsoft.VisualStudio.Package.CommentInfo GetCommentFormat()
    {
      Microsoft.VisualStudio.Package.CommentInfo info = new Microsoft.VisualStudio.Package.CommentInfo();
      info.UseLineComments = true;
      // The trailing space is part of the marker. Uncommenting removes only the exact three
      // characters "-- ", so "--x" is left as it is.
      info.LineStart = "-- ";
      info.BlockStart = "/*";
      info.BlockEnd = "*/";
      return info;
    }

    /// <summary>
    /// Adds a comment character to the specified block of source code.
    /// </summary>
    /// <param name="span">Span of text to comment.</param>
    /// <returns>Returns comment span.</returns>
    public override TextSpan CommentSpan(Microsoft.VisualStudio.TextManager.Interop.TextSpan span)
    {
      return DoCommentSpanOperation(span, false);
    }

    /// <summary>
    /// Removes a comment character from the specified block of source code.
    /// </summary>
    /// <param name="span">Span of text to un-comment.</param>
    /// <returns>Returns un-comment span.</returns>
    public override TextSpan UncommentSpan(Microsoft.VisualStudio.TextManager.Interop.TextSpan span)
    {
      return DoCommentSpanOperation(span, true);
    }

    /// <summary>
    /// Adds or removes the line comment characters ("-- ") at the every each 
    /// beginning of the current selection's lines (a CompoundAction that takes into account 
    /// how portions of the lines are selected).
    /// </summary>
    /// <param name="span">Text span.</param>
    /// <param name="uncomment">Indicates whether to use comment or uncomment mode.</param>
    /// <returns>Returns the same span.</returns>
    public TextSpan DoCommentSpanOperation(TextSpan span, bool uncomment)
    {
      string undoname = uncomment ? "UncommentSelection" : "CommentSelection";
      CompoundAction ca = new CompoundAction(this, undoname);
      try
      {
        int modifiedCount = 0;
        // The selection is widened to whole lines. The returned span begins at column 0 of the
        // first line.
        span.iStartIndex = 0;
        for (int line = span.iStartLine; line <= span.iEndLine; line++)
        {
          if (line == span.iEndLine)
          {
            // In a multi-line selection that ends at column 0 of its last line, that last line is
            // left out. For example, selecting lines 2 to 5 with iEndIndex 0 changes only lines 2
            // to 4.
            if (span.iStartLine != span.iEndLine && span.iEndIndex == 0)
              continue;
            span.iEndIndex = -1;
          }
          if (DoCommentLineOperation(line, uncomment)) modifiedCount++;
          if (span.iEndIndex < 0)
            GetTextLines().GetLengthOfLine(line, out span.iEndIndex);
        }
        // The compound undo action is kept only when some line changed. Otherwise it is aborted,
        // so no empty undo step is recorded.
        if (modifiedCount > 0)
          ca.Close();                   
        else 
          ca.Abort(); 
      }
      catch
      {
        ca.Abort();
        throw;
      }
      return span;
    }

    /// <summary>
    /// Adds or removes the line comment characters ("-- ") at the beginning of a given line.
    /// </summary>
    /// <param name="line">Line number where the comment should be added or removed.</param>
    /// <param name="uncomment">Indicates whether to use comment or uncomment mode.</param>
    /// <returns>Returns if the line has been modified.</returns>
    public bool DoCommentLineOperation(int line, bool uncomment)
    {
      int pos = ScanToNonWhitespaceChar(line);
      // Lines that are blank or contain only whitespace are never changed and do not count as
      // modified.
      if (pos < 0)
        return false;
      int length; string text;
      IVsTextLines buffer = GetTextLines();
      buffer.GetLengthOfLine(line, out length);
      buffer.GetLineText(line, 0, line, length, out text);
      string comment = GetCommentFormat().LineStart;
      int clen = comment.Length;
      if (uncomment)
      {
        if (text.Length - pos < clen || text.Substring(pos, clen) != comment)
          return false;
        text = text.Remove(pos, clen);
      }
      else
        text = comment + text;
      TextSpan[] ret = new TextSpan[1];
      IntPtr pString = Marshal.StringToBSTR(text);
      try
      {
        // The whole line is replaced with the new text. The BSTR is freed in finally, even if
        // ReplaceLines throws.
        buffer.ReplaceLines(line, 0, line, length, pString, text.Length, ret);
      }
      finally
      {
        if (pString != IntPtr.Zero)
        {
          Marshal.FreeBSTR(pString);
          pString = IntPtr.Zero;
        }
      }
      return true;
    }

    /// <summary>
    /// Creates the completion set for the source.
    /// </summary>
    /// <returns>New instance of customized completion set</returns>
    public override CompletionSet CreateCompletionSet()
    {
      return new CustomCompletionSet(LanguageService.GetImageList(), this);
    }
    
    /// <summary>
    /// Reparses the source before the method tip is shown.
    /// </summary>
    /// <returns></returns>
    public override ParseRequest MethodTip(IVsTextView textView, int line, int index, TokenInfo info)
    {
      // The attached source is parsed only when no method tip is currently shown. This avoids a
      // re-parse on every update while the tip stays open.
      if (!MethodData.IsDisplayed)
      {
        IVsTextLines buffer;
        textView.GetBuffer(out buffer);
        if (buffer != null)
        {
          Devart.Shell.LanguageService.ISource src = VsHelper.GetUserData(buffer, CommandSet.SourceDataKey) as Devart.Shell.LanguageService.ISource;
          if (src != null)
          {
              src.Parse();
              // After a successful parse the buffer is marked clean, which also clears the
              // attached source's flag through the IsDirty setter.
              this.IsDirty = false;
          }
        }
      }

      return base.MethodTip(textView, line, index, info);
    }
  }
}
