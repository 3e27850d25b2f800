/*
 * Compares and combines pairs of join kinds. One method checks whether a first kind covers a
 * second. Another picks a merged kind, widening Left and Right to Full when the supported list
 * allows it. A third derives a kind from the pair. The methods hold no state and none calls
 * another, so they can be used in any order.
 */
using TableSourceInfo;
using eCeNLsnP88cYNXDculb;
using System;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;

namespace JoinTypeRules
{
    internal static class JoinTypeHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsJoinTypeCompatible(Devart.SytaTor.LanguageService.StatementExpressions.JoinType e, Devart.SytaTor.LanguageService.StatementExpressions.JoinType f)
        {
            // An identical pair always counts as compatible, whatever the kind.
            if (e == f)
            {
                return true;
            }
            // The check is one-sided: (Full, Left) gives true, but (Left, Full) falls through to
            // false.
            if (e == Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Full)
            {
                if (f == Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Right || f == Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Left)
                {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Devart.SytaTor.LanguageService.StatementExpressions.JoinType ResolveJoinType(Devart.SytaTor.LanguageService.StatementExpressions.JoinType e, Devart.SytaTor.LanguageService.StatementExpressions.JoinType f, System.Collections.Generic.IList<Devart.SytaTor.LanguageService.StatementExpressions.JoinType> supportedTypes)
        {
            // With no difference to settle, the second kind is kept.
            if (e == f)
            {
                return f;
            }

            // p and m mark whether each side is one of the two outer one-sided kinds.
            bool p = e == Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Left || e == Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Right;
            bool m = f == Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Left || f == Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Right;
            // Mixing one-sided kinds widens to Full only when the caller lists Full as supported.
            // For example, Left with Right and a list holding Full gives Full, while a null list
            // gives Right.
            if (p && m && e != f && supportedTypes != null && supportedTypes.Contains(Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Full))
            {
                return Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Full;
            }
            // In every other case the second kind wins, so the result leans toward f.
            return f;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Devart.SytaTor.LanguageService.StatementExpressions.JoinType InvertJoinType(Devart.SytaTor.LanguageService.StatementExpressions.JoinType e, Devart.SytaTor.LanguageService.StatementExpressions.JoinType f)
        {
            // A matching pair yields Cross rather than either input.
            if (e == f)
            {
                return Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Cross;
            }
            else if (e == Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Full)
            {
                // From Full, the Left or Right of f maps to the opposite side, for example (Full,
                // Left) gives Right.
                if (f == Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Left)
                {
                    return Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Right;
                }
                else if (f == Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Right)
                {
                    return Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Left;
                }
                else
                {
                    // Any other second kind under Full, such as Inner or Cross, gives Inner.
                    return Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Inner;
                }
            }

            // When e is not Full and differs from f, e is returned unchanged, for example (Left,
            // Inner) gives Left.
            return e;
        }
    }
}
