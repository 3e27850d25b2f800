/*
 * Code context for column declarations: passes the base the Column declaration type, table-source
 * types plus Database as the first type set, and table-source types alone as the second.
 */
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.Core.Internal
{
	internal class ColumnCodeContext : CodeContext
	{
		public ColumnCodeContext(CodeContexts codeContext) : base(codeContext, DeclarationType.Column, CodeContext.TypesTree.TableSourceTypes | DeclarationType.Database, CodeContext.TypesTree.TableSourceTypes)
		{
		}
	}
}
