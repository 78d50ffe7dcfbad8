using System.Collections.Generic;

namespace GothicQuestVerwaltung.Helper
{
    public static class EnumerableHelper
    {
        /// <summary>
        /// Cuts the items into chunks of inSize; a size below 1 gives chunks of one item.
        /// </summary>
        public static IEnumerable<List<T>> Split<T>(this IEnumerable<T> inItems, int inSize)
        {
            var tmpChunk = new List<T>();
            foreach (var tmpItem in inItems)
            {
                tmpChunk.Add(tmpItem);
                if (tmpChunk.Count >= inSize)
                {
                    yield return tmpChunk;
                    tmpChunk = new List<T>();
                }
            }
            if (tmpChunk.Count > 0)
            {
                yield return tmpChunk;
            }
        }
    }
}
