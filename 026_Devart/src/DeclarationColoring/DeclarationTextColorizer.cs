/*
 * Colors declaration entries for rendering. A table-source member whose lp2xajoMUn value is
 * non-empty gets three pieces: its name and a space in TaKxS14KWy, then that value in BOuxxQiYZp.
 * Every other item uses the base renderer's colors.
 */
using j4r64glYACsEu8FBZRh;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace DeclarationColoring
{
    internal class DeclarationTextColorizer : DeclarationRendererBase
    {
        public DeclarationTextColorizer(
            Font space,
            IDeclarationRenderer declarationRenderer
            )
            : base(space, declarationRenderer) { }

        protected override TextColor[] GetTextColors(
            object item
            )
        {
            var declaration = item as IDeclaration;
            // The as-cast gives null for non-declaration items, which then skip to the base
            // colors. The test passes if any TableSourceMembers bit is set in the declaration
            // type.
            if (declaration != null &&
                (declaration.Type & DeclarationType.TableSourceMembers) != DeclarationType.None
                )
            {
                var columnOwner = lp2xajoMUn(item);
                // If the owner string is null or empty, the item also falls back to base coloring,
                // so no trailing space is emitted.
                if (!string.IsNullOrEmpty(columnOwner))
                    return new[]
                    {
                        new TextColor(declaration.Name, TaKxS14KWy),
                        new TextColor(" ", TaKxS14KWy),
                        new TextColor(columnOwner, BOuxxQiYZp)
                    };
            }

            return base.GetTextColors(item);
        }
    }
}
