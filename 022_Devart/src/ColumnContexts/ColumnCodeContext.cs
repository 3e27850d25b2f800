/*
 * Defines a named column code context, passing column, table-source-or-database and table-source
 * declaration types to CodeContext.
 */
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.DeclarationRepository;
namespace ColumnContexts;

internal class ColumnCodeContext : CodeContext
{
    public ColumnCodeContext(string name) : base(name, DeclarationType.Column, DeclarationType.TableSource | DeclarationType.Database, DeclarationType.TableSource) { }
}
