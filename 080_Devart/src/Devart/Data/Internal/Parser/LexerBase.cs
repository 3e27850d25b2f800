/*
 * Splits the lines of a TextLines list into tokens by giving each character to a callback chosen
 * from a table for the current lexer state. Subclasses register callbacks per state with
 * RegisterHandler. A callback moves tokenEnd forward, often through the Skip helpers, returns the
 * token type and may switch state through SetState. ReadTokenType starts each token where the
 * previous one ended, moves to the next non-empty line when the current one is used up, and
 * returns -1 at the end. The peek methods push a snapshot with SaveState, read, then rewind with
 * RestoreState, which also reloads the line text.
 */
using System;
using System.Collections;
using System.Collections.Generic;



namespace Devart.Data.Internal.Parser
{
  internal class LexerBase
  {
    /// <summary>
    /// Maps a state number to its CharHandlerTable; GetCharTable creates entries on first use.
    /// </summary>
    private Hashtable charTables;
    /// <summary>
    /// Table for the current state. RefreshCharTable keeps it in step when SetState is called, so
    /// state must change through SetState and not through the field.
    /// </summary>
    private CharHandlerTable currentCharTable;
    /// <summary>
    /// Used as a stack whose top is the last element, so peeks can nest.
    /// </summary>
    private IList<SavedState> savedStates;
    private int state;
    /// <summary>
    /// -1 marks that ReadTokenType ran past the last line.
    /// </summary>
    private int tokenType;
    protected int lineIndex;
    /// <summary>
    /// tokenStart and tokenEnd form a half-open range in currentLine; handlers extend it by moving
    /// tokenEnd.
    /// </summary>
    protected int tokenStart;
    protected int tokenEnd;
    protected string currentLine;
    private TextLines sourceLines;
    private TextLines ownLines;
    public LexerBase()
    {
      savedStates = new List<SavedState>();
      charTables = new Hashtable();
      // Builds the empty table for state 0, so currentCharTable is not null before any handler is
      // registered.
      ResetTables();
    }
    public virtual string GetTokenText()
    {
      if (currentLine == null || tokenStart >= currentLine.Length)
        return string.Empty;
      // tokenEnd is clamped to the line length. For line "ab" with tokenStart 1 and tokenEnd 5,
      // this returns "b".
      return currentLine.Substring(tokenStart, Math.Min(tokenEnd, currentLine.Length) - tokenStart);
    }
    public virtual bool IsEndOfInput()
    {
      // With no source, or once the type is -1, input counts as ended.
      if (tokenType != -1 && sourceLines != null)
        return lineIndex >= sourceLines.Count;
      return true;
    }
    public virtual TextLines GetSourceLines()
    {
      return sourceLines;
    }
    public virtual void SetSourceLines(TextLines lines)
    {
      if (sourceLines != lines)
        sourceLines = lines;
    }
    public virtual string[] GetSourceArray()
    {
      if (sourceLines == null)
        return null;
      string[] result = new string[sourceLines.Count];
      sourceLines.CopyTo(result, 0);
      return result;
    }
    /// <summary>
    /// ownLines is reused across calls and cleared first, so a second call replaces the lines.
    /// </summary>
    public virtual void SetSourceLines(string[] lines)
    {
      if (ownLines == null)
        ownLines = new TextLines();
      ownLines.Clear();
      sourceLines = ownLines;
      foreach (string str in lines)
        sourceLines.Add(str);
    }
    public virtual int GetTokenType()
    {
      return tokenType;
    }
    public virtual void SetTokenType(int value)
    {
      if (tokenType == value)
        return;
      tokenType = value;
    }
    public virtual int GetState()
    {
      return state;
    }
    public virtual void SetState(int value)
    {
      if (state == value)
        return;
      state = value;
      RefreshCharTable();
    }
    public ParseCallback GetCharHandler(char ch)
    {
      return currentCharTable.GetHandler(ch);
    }
    /// <summary>
    /// Skips characters that have no handler in the current table. It then runs the first handler
    /// found, with tokenStart and tokenEnd both at that position. For "  ab" with a letter handler
    /// that calls SkipIdentifier, start moves from 0 to 2, tokenEnd becomes 4 and tokenLength 2. If
    /// no handler matches, start ends at the text length and tokenLength and type keep their
    /// values.
    /// </summary>
    public virtual int ScanToken(int startState, int lineNumber, string text, ref int start, ref int tokenLength, ref int type)
    {
      // Selects the char table for startState before any lookup.
      SetState(startState);
      lineIndex = lineNumber;
      currentLine = text;
      int length = text.Length;
      ParseCallback handler = null;
      while (start < length)
      {
        handler = currentCharTable.GetHandler(text[start]);
        if (handler != null)
          break;
        start++;
      }
      if (handler != null)
      {
        tokenEnd = start;
        tokenStart = start;
        // The handler may call SetState, which swaps the table used for the next token.
        type = handler();
        tokenLength = tokenEnd - start;
      }
      // Returns the state left by the handler, so the caller can carry it into the next scan.
      return GetState();
    }
    /// <summary>
    /// Keeps reading until IsTokenAccepted approves a type or input ends.
    /// </summary>
    public virtual int ParseNextToken()
    {
      return ReadAcceptedToken();
    }
    /// <summary>
    /// The finally block rewinds position and state even if a handler throws.
    /// </summary>
    public virtual int PeekTokenType()
    {
      SaveState();
      try
      {
        return ParseNextToken();
      }
      finally
      {
        RestoreState();
      }
    }
    public virtual int PeekNextWithText(out string text)
    {
      SaveState();
      try
      {
        int result = ParseNextToken();
        text = GetTokenText();
        return result;
      }
      finally
      {
        RestoreState();
      }
    }
    public virtual int ParseNextWithText(out string text)
    {
      int result = ParseNextToken();
      text = GetTokenText();
      return result;
    }
    public virtual void Reset2()
    {
      Reset(0, 0, 0);
    }
    /// <summary>
    /// Setting tokenType to 0 clears a previous -1, so IsEndOfInput is false again while lines
    /// remain.
    /// </summary>
    public virtual void Reset(int line, int position, int startState)
    {
      lineIndex = line;
      tokenType = 0;
      tokenStart = position;
      tokenEnd = position;
      SetState(startState);
      LoadLine(line);
    }
    public virtual int ReadTokenType()
    {
      tokenStart = tokenEnd;
      // Also covers an empty first line after Reset: tokenEnd 0 >= length 0, so that line is
      // skipped.
      if (currentLine == null || tokenEnd >= currentLine.Length)
      {
        if (!AdvanceToNextLine())
        {
          tokenType = -1;
          return tokenType;
        }
      }
      int length = 0;
      // When no handler matched, length stays 0 and tokenStart is at the line end, so the next
      // call moves on to the following line.
      SetState(ScanToken(state, lineIndex, currentLine, ref tokenStart, ref length, ref tokenType));
      tokenEnd = tokenStart + length;
      return tokenType;
    }
    public virtual int ReadNextWithText(out string text)
    {
      int result = ReadTokenType();
      text = GetTokenText();
      return result;
    }
    public virtual int PeekNextToken()
    {
      SaveState();
      try
      {
        return ReadTokenType();
      }
      finally
      {
        RestoreState();
      }
    }
    public virtual int PeekNextTokenWithText(out string text)
    {
      SaveState();
      int result;
      try
      {
        result = ReadTokenType();
        text = GetTokenText();
      }
      finally
      {
        RestoreState();
      }
      return result;
    }
    /// <summary>
    /// The line text is not stored; PopState reloads it from the saved line index.
    /// </summary>
    public virtual void SaveState()
    {
      SavedState saved = new SavedState();
      saved.LineIndex = lineIndex;
      saved.TokenType = tokenType;
      saved.TokenStart = tokenStart;
      saved.TokenEnd = tokenEnd;
      saved.State = state;
      savedStates.Add(saved);
    }
    public virtual void RestoreState()
    {
      PopState(true);
    }
    /// <summary>
    /// With restore false, the top snapshot is dropped without rewinding, which keeps what was read
    /// since SaveState. An empty stack does nothing.
    /// </summary>
    public virtual void PopState(bool restore)
    {
      if (savedStates.Count <= 0)
        return;
      if (restore)
      {
        SavedState saved = savedStates[savedStates.Count - 1];
        lineIndex = saved.LineIndex;
        tokenType = saved.TokenType;
        tokenStart = saved.TokenStart;
        tokenEnd = saved.TokenEnd;
        // The state is restored before LoadLine so the char table matches the restored position.
        SetState(saved.State);
        LoadLine(lineIndex);
      }
      savedStates.RemoveAt(savedStates.Count - 1);
    }
    /// <summary>
    /// Steps over the current character without checking it, then over every code from 0 to 32.
    /// currentLine must not be null.
    /// </summary>
    protected virtual void SkipWhitespace()
    {
      ++tokenEnd;
      int length = currentLine.Length;
      while (tokenEnd < length)
      {
        char ch = currentLine[tokenEnd];
        if (ch >= '\0' && ch <= ' ')
          ++tokenEnd;
        else
          break;
      }
    }
    protected virtual void SkipIdentifier()
    {
      ++tokenEnd;
      int length = currentLine.Length;
      while (tokenEnd < length)
      {
        char ch = currentLine[tokenEnd];
        // The two upper ranges overlap and together accept any code from 192 to 687.
        if (ch >= 'a' && ch <= 'z' || ch >= 'A' && ch <= 'Z' || ch >= '0' && ch <= '9' || ch == '_' || ch >= 192 && ch <= 590 || ch >= 223 && ch <= 687)
          ++tokenEnd;
        else
          break;
      }
    }
    protected virtual void SkipDigits()
    {
      ++tokenEnd;
      int length = currentLine.Length;
      while (tokenEnd < length)
      {
        char ch = currentLine[tokenEnd];
        if (ch >= '0' && ch <= '9')
          ++tokenEnd;
        else
          break;
      }
    }
    /// <summary>
    /// The default handler serves every character that has no specific handler in that state.
    /// </summary>
    protected void RegisterHandler(int forState, ParseCallback handler)
    {
      GetCharTable(forState).SetDefaultHandler(handler);
    }
    protected void RegisterHandler(int forState, char[] chars, ParseCallback handler)
    {
      GetCharTable(forState).SetHandlers(chars, handler);
    }
    protected void RegisterHandler(int forState, char ch, ParseCallback handler)
    {
      RegisterHandler(forState, new char[1]
      {
        ch
      }, handler);
    }
    /// <summary>
    /// The range is inclusive: 'a' to 'c' registers three characters.
    /// </summary>
    protected void RegisterHandler(int forState, char first, char last, ParseCallback handler)
    {
      char[] chArray = new char[last - first + 1];
      for (char ch = first; ch <= last; ++ch)
        chArray[ch - first] = ch;
      RegisterHandler(forState, chArray, handler);
    }
    /// <summary>
    /// Returns '\0' past the line end, so handlers can look ahead without a bounds check.
    /// </summary>
    protected char CurrentChar()
    {
      if (tokenEnd >= currentLine.Length)
        return '\0';
      return currentLine[tokenEnd];
    }
    protected virtual void ResetTables()
    {
      charTables.Clear();
      RefreshCharTable();
    }
    protected virtual void RefreshCharTable()
    {
      currentCharTable = GetCharTable(GetState());
    }
    protected virtual void LoadLine(int index)
    {
      // Out-of-range indexes give a null line instead of an exception.
      currentLine = sourceLines == null || index < 0 || index >= sourceLines.Count ? null : sourceLines.GetLine(index);
    }
    /// <summary>
    /// Resets positions to 0 and steps lineIndex forward past empty lines, calling OnLineSkipped
    /// for each skipped line still inside the list. For lines "a", "", "b" at index 0, it skips
    /// index 1 and stops at 2. Running past the end leaves lineIndex equal to Count and returns
    /// false.
    /// </summary>
    protected virtual bool AdvanceToNextLine()
    {
      tokenEnd = 0;
      tokenStart = 0;
      currentLine = null;
      while (sourceLines != null && lineIndex < sourceLines.Count)
      {
        ++lineIndex;
        LoadLine(lineIndex);
        if (!string.IsNullOrEmpty(currentLine))
          break;
        if (lineIndex < sourceLines.Count)
          OnLineSkipped();
      }
      if (currentLine != null)
        return currentLine != string.Empty;
      return false;
    }
    protected virtual void OnLineSkipped()
    {
    }
    /// <summary>
    /// The base version accepts every type, so ParseNextToken acts like ReadTokenType.
    /// </summary>
    protected virtual bool IsTokenAccepted(int type)
    {
      return true;
    }
    protected virtual int ReadAcceptedToken()
    {
      int type = ReadTokenType();
      // End of input stops the loop even on a rejected type, so the caller may get that type or
      // -1.
      for (; !IsEndOfInput() && !IsTokenAccepted(type); type = ReadTokenType())
        ;
      return type;
    }
    /// <summary>
    /// Never returns null; a state with nothing registered gets an empty table.
    /// </summary>
    private CharHandlerTable GetCharTable(int forState)
    {
      CharHandlerTable table = (CharHandlerTable) charTables[forState];
      if (table == null)
      {
        table = new CharHandlerTable();
        charTables[forState] = table;
      }
      return table;
    }
    /// <summary>
    /// Codes below 64 are looked up in an array, others in a hashtable. maxChar lets GetHandler
    /// skip the hashtable for codes above the highest one registered.
    /// </summary>
    private class CharHandlerTable
    {
      private Hashtable highHandlers;
      private ParseCallback defaultHandler;
      private ushort maxChar;
      private ParseCallback[] lowHandlers;
      public CharHandlerTable()
      {
        lowHandlers = new ParseCallback[64];
      }
      public void SetHandlers(char[] chars, ParseCallback handler)
      {
        foreach (char ch in chars)
        {
          ushort code = ch;
          if (code < 64)
            lowHandlers[code] = handler;
          else
          {
            if (highHandlers == null)
              highHandlers = new Hashtable();
            // Keys are boxed chars, and GetHandler looks up with a char, so the keys match.
            highHandlers[ch] = handler;
          }
          maxChar = Math.Max(maxChar, code);
        }
      }
      public ParseCallback GetHandler(char ch)
      {
        ParseCallback handler = null;
        ushort code = ch;
        if (code < 64)
          handler = lowHandlers[code];
        else if (code <= maxChar)
          handler = (ParseCallback) highHandlers[ch];
        // The default handler covers characters with no specific entry; it may also be null.
        if (handler == null)
          handler = defaultHandler;
        return handler;
      }
      public void ClearHighHandlers()
      {
        if (highHandlers != null)
          highHandlers.Clear();
      }
      public Hashtable GetHighHandlers()
      {
        return highHandlers;
      }
      public ParseCallback GetDefaultHandler()
      {
        return defaultHandler;
      }
      public void SetDefaultHandler(ParseCallback handler)
      {
        defaultHandler = handler;
      }
    }
    /// <summary>
    /// Snapshot pushed by SaveState and used by PopState to rewind.
    /// </summary>
    protected internal class SavedState
    {
      public int LineIndex;
      public int TokenType;
      public int TokenStart;
      public int TokenEnd;
      public int State;
    }
  }
}
