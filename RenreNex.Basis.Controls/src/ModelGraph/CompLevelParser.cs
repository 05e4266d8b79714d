/*
 * Converts a CompLevel name to its Status value and throws ArgumentException for any unknown text.
 */
using System;

namespace ModelGraph
{
    public class CompLevelParser
    {
        // Parse the level

        public static Status ParseCompLevel(string text)
        {
            // Matching is exact and case-sensitive, and null reaches the default case and throws.
            switch (text)
            {
                case "None":
                    return Status.Value0;
                case "Constant":
                    return Status.Value1;
                case "Parameter":
                    return Status.Value2;
                case "Variable":
                    return Status.Value3;
                case "Iterant":
                    return Status.Value4;
                default:
                    throw new ArgumentException(
                        "Unknown CompLevel: " + text);
            }
        }
    }
}
