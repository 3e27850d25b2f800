/*
 * Code context for built-in functions, using the ExcludeFunction keyword filter and allowing
 * parameter info.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class BuiltInFunctionContext : CodeContext
	{
		public BuiltInFunctionContext( string name )
			: base( name, DeclarationType.BuiltInFunction, KeywordFilter.ExcludeFunction )
		{
			SetProperty( "ParameterInfoAllowed", true );
		}
	}
}
