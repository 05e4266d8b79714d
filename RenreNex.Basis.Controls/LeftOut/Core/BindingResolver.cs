/*
 * Splits a range expression's value into two parallel arrays: the binding names and the bound
 * expressions, with names and values at matching indexes. A single bind gives one-element arrays.
 * An array node gives one entry per item, in item order, and an empty array node gives two empty
 * arrays. Any other value, or any array item that is not a bind with a NamedBinding identity,
 * throws EvalException carrying that expression's brand.
 */
using Model;
using Blocks;
using Core;
using System;

namespace Core
{
    public class BindingResolver
    {
        public static Tuple<NamedBinding[], Expr[]> ResolveRanges(RangeExpr type)
        {
            return ParseRangeVars(type, type.GetValue());
        }

        private static Tuple<NamedBinding[], Expr[]> ParseRangeVars(RangeExpr type, Expr rangeVars)
        {
            // A lone bind is the one-variable form.
            var ident = rangeVars as BindExpr;
            if (ident != null)
            {
                var pair = ParseRangeVar(ident);
                var idents = new NamedBinding[] { pair.Item1 };
                var exprs = new Expr[] { pair.Item2 };
                return Tuple.Create(idents, exprs);
            }

            var seq = rangeVars as ArrayNode;
            if (seq != null)
            {
                // Both arrays are sized from the item count, so an array node with three binds
                // yields two three-element arrays.
                var idents = new NamedBinding[seq.GetItems().Length];
                var exprs = new Expr[seq.GetItems().Length];
                for (int i = 0; i < idents.Length; i++)
                {
                    var expr = seq.GetItems()[i];
                    var bind = expr as BindExpr;
                    if (bind != null)
                    {
                        var pair = ParseRangeVar(bind);
                        idents[i] = pair.Item1;
                        exprs[i] = pair.Item2;
                    }
                    else
                    {
                        // The first item that is not a bind stops the whole parse; no partial
                        // result is returned.
                        throw new EvalException(expr.GetBrand(), "A variable bind is expected: " + expr);
                    }
                }

                return Tuple.Create(idents, exprs);
            }

            // Reached when the value is neither a bind nor an array node.
            throw new EvalException(rangeVars.GetBrand(), "A range name is expected");
        }

        private static Tuple<NamedBinding, Expr> ParseRangeVar(BindExpr ident)
        {
            // The pattern match also rejects a null identity, which then takes the throwing
            // branch.
            if (ident.GetIdent() is NamedBinding name)
            {
                return Tuple.Create(name, ident.GetValue());
            }
            else
            {
                throw new EvalException(((Expr)ident).GetBrand(), "A variable bind is expected: " + ident);
            }
        }
    }
}
