/*
 * Cuts large script text into chunks that each end on a top-level semicolon, never inside a
 * comment, string literal or bracket pair. A two-character window slides over the text. The
 * innermost open construct is held in tmpTop and the ones enclosing it on a stack, so closing one
 * restores its parent. Strings and comments take in everything up to their end marker, while
 * brackets let further constructs open inside them. If a construct is never closed, no further cut
 * is made and the rest of the text lands in the last chunk.
 */
using System.Collections.Generic;
using System.Text;

namespace GothicQuestVerwaltung.Helper
{
    public static class FileSplitHelper
    {
        /// <summary>
        /// Each entry's Start is matched against the window. With SubAllowed false nothing else
        /// opens until End is seen, so a brace inside a comment or string is plain text.
        /// </summary>
        private static List<Checker> CheckList = new List<Checker>() { new Checker() { Start = "//", End = "\n" }, new Checker() { Start = "/*", End = "*/" }
                        , new Checker() { Start = "{", End = "}", SubAllowed = true }
                        , new Checker() { Start = "\"", End = "\"", Escape = @"\", SubAllowed = false }
                        ,new Checker() { Start = "(", End = ")", SubAllowed = true }
            ,new Checker() { Start = "[", End = "]", SubAllowed = true }};
        /// <summary>
        /// Every chunk but the last holds at least inChunkLength + 2 characters: more than
        /// inChunkLength gathered before the cut, plus the semicolon. With the default that is
        /// 50,002.
        /// </summary>
        public static IEnumerable<string> FileDataSplitter(string inData, int inChunkLength = 50000)
        {
            // Inputs under three chunk lengths are returned whole.
            if (inData.Length < inChunkLength * 3)
            {
                yield return inData;
                yield break;
            }
            int tmpCurrentIndex = 0;
            StringBuilder tmpStringBuilder = new StringBuilder();
            Stack<Checker> tmpDataStack = new Stack<Checker>();
            Checker tmpTop = null;
            bool tmpFound = false;
            // The loop stops one short of the end because the window also reads the next
            // character; the final character is handled after the loop.
            while (tmpCurrentIndex < inData.Length - 1)
            {
                tmpFound = false;
                // A chunk is cut only at a semicolon outside any comment, string or bracket, once
                // it holds over one chunk length, so each chunk ends on a complete statement.
                if (tmpTop == null && tmpStringBuilder.Length > inChunkLength && inData[tmpCurrentIndex] == ';')
                {
                    tmpStringBuilder.Append(";");
                    tmpCurrentIndex++;
                    yield return tmpStringBuilder.ToString();
                    tmpStringBuilder.Clear();
                    continue;
                }
                string tmpString = inData[tmpCurrentIndex].ToString() + inData[tmpCurrentIndex + 1].ToString();
                if (tmpTop != null)
                {
                    // An escape in a string copies the backslash and the character after it, so an
                    // escaped quote does not close the string.
                    if (tmpTop.Escape != null && tmpString.StartsWith(tmpTop.Escape))
                    {
                        tmpStringBuilder.Append(tmpTop.Escape);
                        tmpCurrentIndex += tmpTop.End.Length + 1;
                        tmpStringBuilder.Append(inData[tmpCurrentIndex - 1]);
                        continue;
                    }
                    else if (tmpTop.End != null && tmpString.StartsWith(tmpTop.End))
                    {
                        // Closing pops the construct that was open before this one back into
                        // tmpTop. A popped null means the text is at top level again.
                        tmpStringBuilder.Append(tmpTop.End);
                        tmpCurrentIndex += tmpTop.End.Length;
                        tmpTop = GetTop(tmpDataStack);
                        continue;
                    }
                    else if (!tmpTop.SubAllowed)
                    {
                        if (tmpString.StartsWith(tmpTop.End))
                        {
                            tmpStringBuilder.Append(tmpTop.End);
                            tmpCurrentIndex += tmpTop.End.Length;
                            tmpTop = GetTop(tmpDataStack);
                            continue;
                        }
                        else
                        {
                            tmpStringBuilder.Append(inData[tmpCurrentIndex]);
                            tmpCurrentIndex++;
                            continue;
                        }
                    }
                }
                // Opening a new construct pushes the enclosing one (null at top level), so closing
                // restores it; inside comments and strings this is not reached, since those
                // branches always continue.
                foreach (var tmpCheck in CheckList)
                {
                    if (tmpString.StartsWith(tmpCheck.Start))
                    {
                        tmpStringBuilder.Append(tmpCheck.Start);
                        tmpCurrentIndex = tmpCurrentIndex + tmpCheck.Start.Length;
                        tmpDataStack.Push(tmpTop);
                        tmpTop = tmpCheck;
                        tmpFound = true;
                        break;
                    }
                }
                if (tmpFound) continue;
                tmpStringBuilder.Append(inData[tmpCurrentIndex]);
                tmpCurrentIndex++;
            }
            if (tmpCurrentIndex < inData.Length)
            {
                tmpStringBuilder.Append(inData[tmpCurrentIndex]);
            }
            yield return tmpStringBuilder.ToString();
        }
        private static Checker GetTop(Stack<Checker> inData)
        {
            if (inData.Count > 0)
            {
                return inData.Pop();
            }
            return null;
        }
    }
    /// <summary>
    /// One delimited construct: Start and End markers, an optional Escape that protects the
    /// character after it, and SubAllowed for whether other constructs may open inside it.
    /// </summary>
    class Checker
    {
        internal string Start;
        internal string End;
        internal string Escape;
        internal bool SubAllowed;
    }
}
