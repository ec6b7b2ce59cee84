/*
 * Splits text into chunks that end at sentence boundaries, each holding at least a minimum number
 * of words, except possibly the last chunk.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MinervaLib.Elia
{
    public static class Utils
    {
        private static List< char >sentenceDelimiters = new List<char> { '\n', '.'};
        private static List<char> wordDelimiters = new List<char> { ' ' };
        /// <summary>
        /// Spaces, newlines and periods are word delimiters, and a word is counted at the first
        /// delimiter of each run. A chunk is cut at the first non-sentence-delimiter after a
        /// sentence delimiter, once the count has reached the minimum. Example with a minimum of 2:
        /// "Hi there. Bye." gives "Hi there." and " Bye.", since the space opens the next chunk. A
        /// period inside "3.5" also counts as a sentence end.
        /// </summary>
        public static List< string > SplitBySentences(string source, int numMinWordsPerChunk)
        {
            var chunks = new List<string>();

            if (String.IsNullOrEmpty(source))
                return chunks;

            int i = 0;
            int currentNumWords = 0;
            string currentString = null;
            bool wasWordDelimiter = false;
            bool wasSentenceDelimiter = false;
            while(i < source.Length)
            {
                bool isSentenceDelimiter = sentenceDelimiters.Contains(source[i]);
                bool isWordDelimiter = wordDelimiters.Contains(source[i]) || isSentenceDelimiter;
                
                if(isWordDelimiter && ! wasWordDelimiter)
                {
                    currentNumWords += 1;
                }

                if(currentNumWords >= numMinWordsPerChunk && !isSentenceDelimiter && wasSentenceDelimiter)
                {
                    chunks.Add(currentString);
                    currentString = null;
                    currentNumWords = 0;
                }

                if (currentString == null)
                    currentString = "" + source[i];
                else
                    currentString += source[i];

                wasWordDelimiter = isWordDelimiter;
                wasSentenceDelimiter = isSentenceDelimiter;
                i++;
            }
            if(currentString != null)
                chunks.Add(currentString);

            return chunks;
        }
    }

}
