/*
 * Finds each occurrence of an object name in the editor text and returns it as a span. The name
 * can first be unquoted. It is then regex-escaped and turned into a case-insensitive pattern that
 * matches either the bracketed name or the bare name at lexeme boundaries. Lines are searched one
 * at a time, so each span starts and ends on the same line, and a name split across lines is not
 * found.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using Devart.Shell.TextEditor.Interfaces;
using Devart.SytaTor;
using Devart.Shell;
using System.Text.RegularExpressions;
using Devart.Shell.Utils;
using System.Globalization;

namespace TextSearch
{
    #region Internal Class - TextSearcher

    internal class TextSearcher
    {
        #region Private Members
      private IZalbeLiaWindowHost host;
      private ISchemaObjectNameConverter scnConverter;
      /// <summary>
      /// Matches a word boundary; on a single character it succeeds only when that character is a
      /// word character.
      /// </summary>
      private Regex lexemRegex = new Regex(@"\b");

        private bool GetSearchPattern(string value, bool clearQuotes, out string pattern)
        {
            string temp = value;
            pattern = String.Empty;

            if (clearQuotes)
                temp = scnConverter.ClearQuotes(value);

            // An empty name, or one that becomes empty after unquoting, yields no pattern, and
            // FindOccurrences then returns an empty list.
            if (String.IsNullOrEmpty(temp))
                return false;

            StringBuilder sb = new StringBuilder(temp.Length * 2);
            for (int i = 0; i < temp.Length; i++)
            {
                char ch = temp[i];
                // Escapes these regex metacharacters so the name is matched literally.
                if (".$^{[(|)*+?\\".IndexOf(ch) >= 0)
                    sb.Append('\\');

                sb.Append(ch);
            }
            temp = sb.ToString();

            // The boundaries depend on the first and last characters: a word character gets \b and
            // any other character gets \B. For example, "dbo.t" starts and ends with word
            // characters, so it is not found inside "xdbo.t".
            string lexemStart = GetLexemString(temp[0]);
            string lexemEnd = GetLexemString(temp[temp.Length - 1]);

            // The first alternative takes the name wrapped in square brackets. The second takes
            // the bare name unless an @ directly precedes it, so a variable named like the object
            // is skipped.
            pattern = String.Format(CultureInfo.InvariantCulture, 
              @"\B\[{0}\]\B|{1}(?<!@){0}{2}", temp, lexemStart, lexemEnd);
            return true;
        }

        private string GetLexemString(char ch)
        {
            if (!lexemRegex.Match(ch.ToString()).Success)
                return @"\B";

            return @"\b";
        }

        #endregion
      
        #region Public Members

        public TextSearcher(IZalbeLiaWindowHost host, ISchemaObjectNameConverter converter)
        {
            this.host = host;
            this.scnConverter = converter;
        }

        public List<TextSpan> FindOccurrences(string objectFullName, bool clearQuotes)
        {
            long startMs = MiscUtils.StartTiming();
            Tracer.WriteInfoLine("Start search occurrencies");
            List<TextSpan> occurrencies = new List<TextSpan>();

            string pattern;
            if (GetSearchPattern(objectFullName, clearQuotes, out pattern))
            {
                Tracer.WriteInfoLine("Search pattern: {0}", pattern);
                Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
                int count = host.LinesCount;
                for (int i = 0; i < count; i++)
                {
                    string line = host.GetLine(i);
                    MatchCollection matchCollection = regex.Matches(line);
                    foreach (Match m in matchCollection)
                    {
                        // The match index becomes the column and the loop counter becomes the row.
                        Point pt = new Point(m.Index, i);
                        occurrencies.Add(new TextSpan(pt.X, pt.Y,
                            pt.X + m.Length, pt.Y));
                    }
                }
            }

            double elapsedMs = MiscUtils.FinishTiming(startMs);
            Tracer.WriteInfoLine("Finish search occurrencies. Search time: {0}", elapsedMs);
            return occurrencies;
        }
        #endregion
    }

    #endregion
}
