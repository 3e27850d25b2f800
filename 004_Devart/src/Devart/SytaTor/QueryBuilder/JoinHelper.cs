/*
 * Treats join kinds like sets in which a full join holds both a left and a right join, for
 * testing, combining and removing join kinds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.UI;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace Devart.SytaTor.QueryBuilder
{
    internal static class JoinHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsIncluded(JoinType includer, JoinType join)
        {
            // A join includes itself, and FullJoin also includes LeftJoin and RightJoin; every
            // other pair returns false.
            if (includer == join)
            {
                return true;
            }
            else if (includer == JoinType.FullJoin)
            {
                if (join == JoinType.LeftJoin || join == JoinType.RightJoin)
                {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static JoinType AddJoins(JoinType currentType, JoinType newType,
            IList<JoinType> supportedTypes)
        {
            if (currentType == newType)
                return newType;

            // Left plus Right (in either order) gives FullJoin only when supportedTypes lists it;
            // without it, or for any other mix such as InnerJoin plus LeftJoin, the new type
            // replaces the current one.
            bool bLeftOrRight = (currentType == JoinType.LeftJoin || currentType == JoinType.RightJoin);
            bool bNewLeftOrRight = (newType == JoinType.LeftJoin || newType == JoinType.RightJoin);

            if (bLeftOrRight && bNewLeftOrRight && (currentType != newType))
                if (supportedTypes != null && supportedTypes.Contains(JoinType.FullJoin))
                    return JoinType.FullJoin;
            return newType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static JoinType SubtractJoin(JoinType currentType, JoinType removeType)
        {
            // Removing the current type leaves InnerJoin. From FullJoin, removing Left leaves
            // Right and removing Right leaves Left; removing anything else gives None. Any other
            // current type stays, so Left minus Right is Left.
            if (currentType == removeType)
            {
                return JoinType.InnerJoin;
            }
            else if (currentType == JoinType.FullJoin)
            {
                if (removeType == JoinType.LeftJoin)
                {
                    return JoinType.RightJoin;
                }
                else if (removeType == JoinType.RightJoin)
                {
                    return JoinType.LeftJoin;
                }

                return JoinType.None;
            }
            return currentType;
        }
    }
}
