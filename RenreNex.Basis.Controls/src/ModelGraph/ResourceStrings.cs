/*
 * Resolves a set of keyword strings once, when the class is first initialized, by looking each
 * TokenKind up in KeywordTable.
 */
using global::System;

namespace ModelGraph;

public class ResourceStrings
{
    public static readonly string FirstString = global::Core.KeywordTable.GetKeyword(global::Core.TokenKind.Value2);

    public static readonly string SecondString = global::Core.KeywordTable.GetKeyword(global::Core.TokenKind.Value3);

    /// <summary>
    /// ThirdString reads Value1 and FirstString reads Value2, so field order does not follow
    /// TokenKind order.
    /// </summary>
    public static readonly string ThirdString = global::Core.KeywordTable.GetKeyword(global::Core.TokenKind.Value1);

    public static readonly string FourthString = global::Core.KeywordTable.GetKeyword(global::Core.TokenKind.Value4);

    public static readonly string FifthString = global::Core.KeywordTable.GetKeyword(global::Core.TokenKind.Value5);

    public static readonly string SixthString = global::Core.KeywordTable.GetKeyword(global::Core.TokenKind.Value6);

    public static readonly string SeventhString = global::Core.KeywordTable.GetKeyword(global::Core.TokenKind.Value107);
}
