/*
 * Colorizer that shows table-source member declarations as their name followed by a description in
 * a second color.
 */
using System.Drawing;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.DeclarationRepository;

namespace FoDi
{
    internal class ColumnTextColorizer : G9v2
    {
        public ColumnTextColorizer(IIocContainer container, Font font) : base(container, font)
        {
        }

        protected override TextColor[] S9Ay(object item)
        {
            IDeclaration declaration = item as IDeclaration;
            // Only a declaration with a TableSourceMembers bit and a non-empty description from
            // h9ve gets three runs, name and space in f9vW and the description in e9vf; anything
            // else falls back to base.S9Ay.
            if (declaration != null && (declaration.Type & DeclarationType.TableSourceMembers) != DeclarationType.None)
            {
                string description = h9ve(item);
                if (!string.IsNullOrEmpty(description))
                {
                    return new TextColor[]
                    {
                        new TextColor(declaration.Name, f9vW),
                        new TextColor(" ", f9vW),
                        new TextColor(description, e9vf)
                    };
                }
            }
            return base.S9Ay(item);
        }
    }
}
