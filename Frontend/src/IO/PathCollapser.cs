/*
 * Resolves ".." segments in a path as text, splitting on both slash kinds and rejoining with
 * forward slashes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Frontend.IO
{
    internal static class PathCollapser
    {
        public static string Collapse(Path path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            var segments = new Stack<string>();
            foreach (var segment in path.FullPath.Split(new[] { '/', '\\' }))
            {
                if (segment == "..")
                {
                    // The first segment is never popped, so "C:/a/b/../c" becomes "C:/a/c" while
                    // "C:/.." stays "C:".
                    if (segments.Count > 1)
                    {
                        segments.Pop();
                    }
                    continue;
                }
                segments.Push(segment);
            }
            // A stack enumerates newest first, so Reverse restores the original order.
            return string.Join("/", segments.Reverse());
        }
    }
}
