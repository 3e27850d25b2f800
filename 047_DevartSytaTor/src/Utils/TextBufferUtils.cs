using System;
using System.Text.RegularExpressions;
using Devart.Shell;

namespace Devart.SytaTor.Utils
{
    public static class TextBufferUtils
    {
        public static void CheckVersionedComment(ITextBuffer textBuffer, IServerInformation serverInformation)
        {
            Regex openRx = new Regex(@"/\*[^!]");
            Regex openVersionRx = new Regex(@"/\*![0-9]+");
            Regex closeRx = new Regex(@"\*/");
            bool isUnverseComment = false;
            bool isVersionComment = false;

            bool isCorrectVersion = true;
            int odinakTag = 0;

            int vsOpenPosition = 0;
            int vsOpenCount = 0;
            int openPosition = 0;
            int closePosition = 0;

            for (int line = 0; line < textBuffer.Strings.Count; line++)
            {
                Match matchOpVs = null;
                Match matchCloseVs = null;
                string linetext = string.Copy(textBuffer.Strings[line]);
                string tempText = string.Copy(linetext);

                MatchCollection matches = openRx.Matches(linetext);

                //detect '/*'
                foreach (Match match in matches)
                {
                    odinakTag++;
                    openPosition++;
                    if (!isUnverseComment || isCorrectVersion)
                        isVersionComment = true;
                }

                matches = openVersionRx.Matches(linetext);
                int removedLength = 0;
                foreach (Match match in matches)
                {
                    odinakTag++;
                    vsOpenCount++;
                    //chek version
                    isCorrectVersion = serverInformation.ServerVersionNumber >= Int32.Parse(match.Value.Substring(3));

                    if (!isVersionComment)
                    {
                        if (!isCorrectVersion)
                        {
                            matchOpVs = match;
                            vsOpenPosition = odinakTag;
                        }
                        else
                        {
                            // removedLength shifts later match indices left by the text that
                            // earlier removals on this line already took out.
                            linetext = linetext.Remove(match.Index - removedLength, match.Length);
                            removedLength += match.Length;
                        }
                        isUnverseComment = true;
                    }
                }

                //detect '*/'
                matches = closeRx.Matches(linetext);
                foreach (Match match in matches)
                {
                    closePosition++;
                    // When openings and closings balance, this close is taken as the match.
                    // Otherwise its count is compared against the distance from the unsatisfied
                    // versioned opening.
                    int x = odinakTag == closePosition ? closePosition : odinakTag - vsOpenPosition + 1;
                    if (x == closePosition)
                    {
                        if (isVersionComment)
                            isVersionComment = false;
                        if (isUnverseComment)
                        {
                            if (isCorrectVersion)
                            {
                                linetext = linetext.Remove(match.Index, match.Length);
                                isUnverseComment = false;
                            }
                            else
                                matchCloseVs = match;

                        }
                    }
                }

                if (isUnverseComment && !isCorrectVersion)
                {
                    if (matchOpVs != null && matchCloseVs != null)
                    {
                        linetext = linetext.Remove(matchOpVs.Index, matchCloseVs.Index + matchCloseVs.Length - matchOpVs.Index);
                        isUnverseComment = false;
                        vsOpenPosition = 0;
                    }
                    else if (matchOpVs != null && matchCloseVs == null)
                    {
                        linetext = linetext.Substring(0, matchOpVs.Index);
                    }
                    else if (matchOpVs == null && matchCloseVs != null)
                    {
                        linetext = linetext.Substring(matchCloseVs.Index + matchCloseVs.Length);
                        isUnverseComment = false;
                        vsOpenPosition = 0;
                    }
                    else if (matchOpVs == null && matchCloseVs == null)
                    {
                        linetext = string.Empty;
                    }
                }
                if (tempText != linetext)
                    textBuffer.Strings[line] = linetext;
            }
        }
    }
}
