/*
 * Adds no members; its constructor only forwards the ConnectionInfo to CommandWrapperBase.
 */
namespace Devart.Common
{
	internal sealed class SecondaryCommandWrapper : CommandWrapperBase
	{
		public SecondaryCommandWrapper(ConnectionInfo parameter) : base(parameter)
		{
		}
	}
}
