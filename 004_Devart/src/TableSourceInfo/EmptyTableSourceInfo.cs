/*
 * Supplies a table source that carries nothing. Its text members return an empty string, its type
 * is None and IsSynonym is false. Columns, Constraints and Source return null. It has no fields,
 * so every instance behaves the same.
 */
using eCeNLsnP88cYNXDculb;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Windows.Forms.Design;
using System.Runtime.CompilerServices;

namespace TableSourceInfo
{
    internal class EmptyTableSourceInfo : Devart.SytaTor.LanguageService.StatementExpressions.ITableSourceInfo
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAlias()
        {
            return System.String.Empty;
        }

        public string Identifier
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return System.String.Empty; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSourceText(SqlGenerator generator)
        {
            return System.String.Empty;
        }

        /// <summary>
        /// None marks that this source has no real kind, unlike any table or view kind.
        /// </summary>
        public Devart.SytaTor.TableSourceType Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return Devart.SytaTor.TableSourceType.None; }
        }

        public bool IsSynonym
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return false; }
        }

        public string ObjectName
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return System.String.Empty; }
        }

        public string Hint
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return System.String.Empty; }
        }

        public string DisplayText
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return System.String.Empty; }
        }

        /// <summary>
        /// Columns returns null rather than an empty collection, so callers must check for null
        /// before enumerating.
        /// </summary>
        public System.Collections.ICollection Columns
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return null; }
        }

        /// <summary>
        /// Constraints is null in the same way and needs the same check before use.
        /// </summary>
        public Devart.SytaTor.IDbObjectCollection Constraints
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return null; }
        }

        public object Source
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return null; }
        }

        /// <summary>
        /// Routing through DisplayText keeps ToString and the display text identical, which here is
        /// the empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return DisplayText;
        }
    }
}
