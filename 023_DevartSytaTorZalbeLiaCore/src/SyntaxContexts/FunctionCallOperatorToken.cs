/*
 * Stands for a whole call's "()" as one token, so a call such as f(x) can become the single part
 * "f()" of a dotted identifier. Start and End can be set to span from the opening to the closing
 * parenthesis.
 */
using System.Drawing;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell;
using Devart.Shell.LanguageService;


namespace Devart.SytaTor.ZalbeLia.Core.SyntaxContexts
{
    public class FunctionCallOperatorToken : IToken, ICodeToken
    {
        public static string OperatorText
        {
            get { return "()"; }
        }

        #region IToken Members

        public Point End { get; set; }

        public bool IsEof
        {
            get { return false; }
        }

        public bool IsHidden
        {
            get { return false; }
        }

        public int RealType { get; set; }

        public Point Start { get; set; }

        public string Text
        {
            get { return FunctionCallOperatorToken.OperatorText; }
        }

        public TextSpan TextSpan
        {
            get { return new TextSpan(Start, End); }
        }
        /// <summary>
        /// Always reports type 0; code recognizes this token by its class rather than by its type
        /// number.
        /// </summary>
        public int Type
        {
            get { return 0; }
        }

        public bool IsKeyword
        {
            get { return false; }
        }

        public bool IsComplete
        {
            get
            {
                return true;
            }
        }

        #endregion
    }
} 
