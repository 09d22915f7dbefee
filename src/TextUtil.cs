using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Zenranix.RALMETIX
{
    /// <summary>
    /// Provides a set of utility methods to handle texts.
    /// </summary>
    public static class TextUtil
    {
        /// <summary>
        /// Fixes the new lines in the text according to the Environment.NewLine.
        /// </summary>
        /// <param name="text">The text to fix</param>
        /// <returns></returns>
        public static String FixNewLines(String text)
        {
            // Null and empty both give an empty string, never null.
            if (String.IsNullOrEmpty(text))
            {
                return "";
            }

            // Every \r is dropped first so "\r\n" and a lone "\n" both become one
            // Environment.NewLine; a lone "\r" disappears.
            return text
                .Replace("\r", "")
                .Replace("\n", Environment.NewLine);
        }

        /// <summary>
        /// Removes whitespace from the given text.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static String RemoveWhiteSpace(String text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return "";
            }

            // Every run of whitespace, newlines included, becomes one space; e.g. "a \r\n b" gives
            // "a b". Leading and trailing runs stay as a single space.
            return Regex.Replace(text, @"\s+", " ");
        }

        /// <summary>
        /// Takes the first line from the given text.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static String FirstLineEllipsis(String text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return "";
            }

            // A "\r\n" split gives an empty second entry, so any line break counts as more than
            // one line.
            String[] lines = text.Trim().Split(new[] { '\r', '\n' });
            // A single line returns the original text, untrimmed.
            return lines.Length > 1 ? lines[0] + " (...)" : text;
        }
    }
}
