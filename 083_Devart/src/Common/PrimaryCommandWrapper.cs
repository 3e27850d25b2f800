/*
 * Adds no members; its constructor only forwards the ConnectionInfo to CommandWrapperBase.
 */
namespace Devart.Common
{
	internal sealed class PrimaryCommandWrapper : CommandWrapperBase
	{
		public PrimaryCommandWrapper(ConnectionInfo parameter) : base(parameter)
		{
		}
	}
}
