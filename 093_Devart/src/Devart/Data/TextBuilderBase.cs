/*
 * Empty abstract base whose only constructor is protected.
 */
namespace Devart.Data
{
	internal abstract class TextBuilderBase
	{
		protected TextBuilderBase()
		{
		}
	}
}
