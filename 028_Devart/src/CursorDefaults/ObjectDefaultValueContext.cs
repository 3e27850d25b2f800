/*
 * Builds a default-value context that, besides what DefaultValueContext already accepts, also
 * accepts columns, cursors, cursor variables and parameters, tables, views, table-valued functions
 * and CLR data types.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace CursorDefaults
{
	internal class ObjectDefaultValueContext : DefaultValueContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ObjectDefaultValueContext(CodeContexts name)
			: base(name)
		{
			base.AddType(DeclarationType.Column | DeclarationType.Cursor | DeclarationType.CursorVariable | DeclarationType.CursorParameter | DeclarationType.Table | DeclarationType.View | DeclarationType.TableValuedFunction | DeclarationType.ClrDataType);
		}
	}
}
