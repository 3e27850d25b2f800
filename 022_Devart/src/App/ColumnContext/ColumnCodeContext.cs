/*
 * Defines a code context that passes the given name, DeclarationType.Column, the combined
 * TableSource and Database flags, and TableSource to its base constructor.
 */
namespace App.ColumnContext
{
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;

    internal class ColumnCodeContext : CodeContext
    {
        public ColumnCodeContext(string name) : base(name, DeclarationType.Column, DeclarationType.TableSource | DeclarationType.Database, DeclarationType.TableSource)
        {
        }
    }
}
