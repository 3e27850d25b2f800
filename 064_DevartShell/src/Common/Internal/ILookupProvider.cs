/*
 * Declares a named lookup source whose Find maps a string value to an integer.
 */
namespace Devart.Shell.Common.Internal
{
	internal interface ILookupProvider
	{
		string Name
		{
			get;
		}

		string Description
		{
			get;
		}

		int Find(string value);
	}
}
