/*
 * Extends the flat declaration list so that members of table sources are drawn with their SQL type
 * after the name.
 */
using System;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Flat view with additional information - type
    /// </summary>
    internal class FlatViewWithTypes : FlatView
    {
        public FlatViewWithTypes(Font textFont, IDeclarationRenderer renderer)
            : base(textFont, renderer)
        {
        }

        protected override TextColor[] GetItemTextColor(object item)
        {
            var collection = item as IDeclaration;
            // Only table source members with a non-empty SQL type get the three coloured pieces
            // (name, space, type), and everything else is drawn by the base view.
            if (collection != null && (collection.Type & DeclarationType.TableSourceMembers) != DeclarationType.None)
            {
                var type = GetSqlType(item);
                if (!string.IsNullOrEmpty(type))
                    return new TextColor[]
                               {
                                   new TextColor(collection.Name, identifierColor),
                                   new TextColor(" ", identifierColor),
                                   new TextColor(type, builtinTypeColor),
                               };
            }
            return base.GetItemTextColor(item);
        }
    }
}
