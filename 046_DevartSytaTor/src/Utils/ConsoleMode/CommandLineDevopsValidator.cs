/*
 * Checks the devops command-line option: IsDevopsOption matches by lowercased name and returns
 * false for a null option or name, and Validate throws NotSupportedFeatureException when devops is
 * given but the feature named at construction is unavailable.
 */
using Devart.Shell;

namespace Devart.SytaTor.Utils.ConsoleMode
{
	public class CommandLineDevopsValidator
	{
		private readonly string devopsFeatureName;
		public CommandLineDevopsValidator(string devopsFeatureName)
		{
			this.devopsFeatureName = devopsFeatureName;
		}
		public bool IsDevopsOption(ICommandLineOption option)
		{
			return option?.Name?.ToLower() == "devops";
		}

		public void Validate(ICommandLine cmd)
		{
			if (cmd.HasOption("devops")
				&& !ServiceManager.Features.IsAvailable(devopsFeatureName))
			{
				throw new NotSupportedFeatureException(SR.DevopsIsNotSupportedCmdText);
			}
		}
	}
}
