/*
 * Declares part of SqlNodeBuilderBase, adding a public string field Text.
 */
namespace Devart.Data.Internal.Parser
{
	internal partial class SqlNodeBuilderBase
	{
		public string Text;
	}
}
