/*
 * Shared static table from string keys to integer counts.
 */
using System.Collections.Generic;

internal class NameCountMap
{
    internal static Dictionary<string, int> NameCounts;
}
