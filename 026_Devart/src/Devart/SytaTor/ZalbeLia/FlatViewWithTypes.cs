/*
 * Shows table-source member declarations in a completion list as their name, a space and their SQL
 * type, with the type in the built-in type color. Other items, or members whose SQL type is null
 * or empty, keep the base FlatView coloring.
 */
using System;
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
    internal class FlatViewWithTypes : FlatView
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FlatViewWithTypes(Font textFont, IDeclarationRenderer renderer)
            : base(textFont, renderer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override TextColor[] GetItemTextColor(Object item)
        {
            IDeclaration decl = item as IDeclaration;
            // The bitwise test passes when the declaration's Type has any flag of
            // TableSourceMembers set.
            if (decl != null && (decl.Type & DeclarationType.TableSourceMembers) != DeclarationType.None)
            {
                String type = GetSqlType(item);
                if (!String.IsNullOrEmpty(type))
                    return new TextColor[] { new TextColor(decl.Name, identifierColor), new TextColor(" ", identifierColor), new TextColor(type, builtinTypeColor) };
            }

            return base.GetItemTextColor(item);
        }
    }
}
