/*
 * Holds one token's type, channel, line, column, index and text. A token is built either by
 * copying another token, from a type with optional text, or as start and stop offsets into an
 * ICharStream. In the stream case GetText reads the text from Input on its first call and caches
 * it in Text. The accessors read and write the fields directly, and ToString renders a one-line
 * debugging form.
 */
using System;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace Antlr.Runtime
{
  [Serializable]
  internal class StandardToken : TokenBase
  {
    protected internal int Channel;
    protected internal int CharPositionInLine;
    protected internal int TokenIndex;

    [NonSerialized]
    protected internal ICharStream Input;

    protected internal int Line;

    protected internal int StartIndex;
    protected internal int StopIndex;

    protected internal string Text;

    protected internal int Type;

    /// <summary>
    /// Copies text, type, line, token index, column and channel only. StartIndex, StopIndex and
    /// Input keep their defaults, so the copy's GetText can only return the copied text and cannot
    /// fetch it from a stream.
    /// </summary>
    public StandardToken(IToken oldToken)
    {
      CharPositionInLine = -1;
      Channel = 0;
      TokenIndex = -1;
      this.Text = oldToken.GetText();
      this.Type = oldToken.GetType();
      this.Line = oldToken.GetLine();
      this.TokenIndex = oldToken.GetTokenIndex();
      this.CharPositionInLine = oldToken.GetCharPositionInLine();
      Channel = oldToken.GetChannel();
    }

    public StandardToken(int type)
    {
      CharPositionInLine = -1;
      Channel = 0;
      TokenIndex = -1;
      this.Type = type;
    }

    public StandardToken(int type, string text)
    {
      CharPositionInLine = -1;
      Channel = 0;
      TokenIndex = -1;
      this.Type = type;
      Channel = 0;
      this.Text = text;
    }

    /// <summary>
    /// Text stays null here, so the first GetText call reads the StartIndex..StopIndex range from
    /// Input.
    /// </summary>
    public StandardToken(ICharStream tokenSource, int type, int channel, int start, int stop)
    {
      CharPositionInLine = -1;
      Channel = 0;
      TokenIndex = -1;
      Input = tokenSource;
      this.Type = type;
      Channel = channel;
      this.StartIndex = start;
      this.StopIndex = stop;
    }


    public override string ToString()
    {
      string channelStr = "";
      if (Channel > 0)
      {
        channelStr = ",channel=" + Channel;
      }
      string txt = GetText();
      if (txt != null)
      {
        txt = txt.Replace("\n", "\\n");
        txt = txt.Replace("\r", "\\r");
        txt = txt.Replace("\t", "\\t");
      }
      else
      {
        txt = "<no text>";
      }

      return "[@" + GetTokenIndex() + "," + this.StartIndex + ":" + this.StopIndex + "='" + txt + "',<" + this.Type + ">" + channelStr + "," + this.Line + ":" + GetCharPositionInLine() + "]";
    }

    public override int GetChannel()
    {
      return Channel;
    }

    public override void SetChannel(int value)
    {
      Channel = value;
    }

    public override int GetCharPositionInLine()
    {
      return CharPositionInLine;
    }

    public override void SetCharPositionInLine(int value)
    {
      CharPositionInLine = value;
    }

    public override int GetLine()
    {
      return this.Line;
    }

    public override void SetLine(int value)
    {
      this.Line = value;
    }

    public virtual int GetStartIndex()
    {
      return this.StartIndex;
    }

    public virtual void SetStartIndex(int value)
    {
      this.StartIndex = value;
    }

    public virtual int GetStopIndex()
    {
      return this.StopIndex;
    }

    public virtual void SetStopIndex(int value)
    {
      this.StopIndex = value;
    }

    /// <summary>
    /// Text set by a constructor or by SetText wins. Otherwise the text comes once from Input.bg4
    /// with the start and stop indices and is then cached. With neither Text nor Input set, the
    /// result is null.
    /// </summary>
    public override string GetText()
    {
      if (this.Text == null)
      {
        if (Input == null)
          return null;
        this.Text = Input.bg4(this.StartIndex, this.StopIndex);
      }
      return this.Text;
    }

    public override void SetText(string value)
    {
      this.Text = value;
    }

    public override int GetTokenIndex()
    {
      return TokenIndex;
    }

    public override void SetTokenIndex(int value)
    {
      TokenIndex = value;
    }

    /// <summary>
    /// Returns the integer token type, not the runtime System.Type, because TokenBase declares
    /// GetType with new.
    /// </summary>
    public override int GetType()
    {
      return this.Type;
    }

    public override void SetType(int value)
    {
      this.Type = value;
    }
  }
}
