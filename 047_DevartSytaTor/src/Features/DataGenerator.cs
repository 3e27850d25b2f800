/*
 * Feature-name constants for the data generator and its command line.
 */
namespace Devart.SytaTor.Features
{
	public static class DataGenerator
	{
	    public const string Module = "DataGenerator";

	    public const string CommandLine = "DataGeneratorCmd";
	}
}
