using System;

namespace Antlr.Runtime
{
    /// <summary>
    /// Input is not serialized, so a deserialized token has text only if Text was already filled.
    /// </summary>
    [Serializable]
    internal class CommonToken : BaseToken
    {
        /** The channel number for this token */
        protected internal int Channel = DefaultChannel;

        /**
         * The index of the first character relative to the beginning of the
         * line at which this token was matched; charPositionInLine=0..N-1
         */
        protected internal int CharPositionInLine = -1; // set to invalid position

        /// <summary>
        /// Stays -1 until SetTokenIndex is called.
        /// </summary>
        protected internal int TokenIndex = -1;

        [NonSerialized]
        protected internal ICharStream Input;

        /**
         * The line number on which this token was matched; line=1..N
         */
        protected internal int Line;

        protected internal int StartIndex;

        protected internal int StopIndex;

        /**
         * The text of the token.
         */
        protected internal string Text;

        protected internal int TokenType;

        /// <summary>
        /// Constructs a new token as a copy of another token.
        /// </summary>
        /// <param name="oldToken">The token to copy.</param>
        public CommonToken(IToken oldToken)
        {
            Text = oldToken.GetText();
            TokenType = oldToken.GetTokenType();
            Line = oldToken.GetLine();
            TokenIndex = oldToken.GetTokenIndex();
            CharPositionInLine = oldToken.GetCharPositionInLine();
            Channel = oldToken.GetChannel();
        }

        /// <summary>
        /// Constructs a new token for the specified token type.
        /// </summary>
        /// <param name="type">The token type.</param>
        public CommonToken(int type)
        {
            TokenType = type;
        }

        public CommonToken(int type, string text)
        {
            TokenType = type;
            Channel = DefaultChannel;
            Text = text;
        }

        /// <summary>
        /// Text is not read here; GetText takes it from the input on first use.
        /// </summary>
        public CommonToken(ICharStream input, int type, int channel, int start, int stop)
        {
            Input = input;
            TokenType = type;
            Channel = channel;
            StartIndex = start;
            StopIndex = stop;
        }

        public override string ToString()
        {
            string channelStr = string.Empty;
            // The default channel 0 is left out of the dump.
            if (Channel > 0)
            {
                channelStr = ",channel=" + Channel;
            }

            string txt = GetText();
            if (txt != null)
            {
                // Line breaks and tabs are escaped so each token prints on one line.
                txt = txt.Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
            }
            else
            {
                txt = "<no text>";
            }

            // For example index 5, range 10:14, text abc, type 7, channel 99, line 3, position 4
            // prints [@5,10:14='abc',<7>,channel=99,3:4].
            return "[@" + GetTokenIndex() + "," + StartIndex + ":" + StopIndex + "='" + txt + "',<" + TokenType + ">" + channelStr + "," + Line + ":" + GetCharPositionInLine() + "]";
        }

        public override int GetChannel()
        {
            return Channel;
        }

        public override void SetChannel(int channel)
        {
            Channel = channel;
        }

        public override int GetCharPositionInLine()
        {
            return CharPositionInLine;
        }

        public override void SetCharPositionInLine(int charPositionInLine)
        {
            CharPositionInLine = charPositionInLine;
        }

        public override int GetLine()
        {
            return Line;
        }

        public override void SetLine(int line)
        {
            Line = line;
        }

        public virtual int GetStartIndex()
        {
            return StartIndex;
        }

        public virtual void SetStartIndex(int start)
        {
            StartIndex = start;
        }

        public virtual int GetStopIndex()
        {
            return StopIndex;
        }

        public virtual void SetStopIndex(int stop)
        {
            StopIndex = stop;
        }

        public override string GetText()
        {
            if (Text == null)
            {
                if (Input == null)
                {
                    return null;
                }

                // Cached on first read, so later changes to the start or stop index do not change
                // the text.
                Text = Input.Substring(StartIndex, StopIndex);
            }
            return Text;
        }

        /**
         * Override the text for this token.  GetText() will return this text
         * rather than pulling from the buffer.  Note that this does not mean
         * that start/stop indexes are not valid.  It means that that input
         * was converted to a new string in the token object.
         */
        public override void SetText(string text)
        {
            Text = text;
        }

        public override int GetTokenIndex()
        {
            return TokenIndex;
        }

        public override void SetTokenIndex(int tokenIndex)
        {
            TokenIndex = tokenIndex;
        }

        public override int GetTokenType()
        {
            return TokenType;
        }

        public override void SetTokenType(int tokenType)
        {
            TokenType = tokenType;
        }
    }
}
