/*
 * Ties the devops command-line option to a feature check. Validate throws
 * NotSupportedFeatureException when the command line has the option but the feature named at
 * construction is unavailable. IsDevopsOption recognises the option by name in any letter case.
 */
using Devart.SytaTor.Features;
using Devart.Shell.Core.CommandLine;
using Devart.Shell;
using Devart.Shell.Core;

namespace Devart.SytaTor.Utils.ConsoleMode
{
    public class CommandLineDevopsValidator
    {
        readonly string _devopsFeatureName;

        public CommandLineDevopsValidator(string devopsFeatureName)
        {
            _devopsFeatureName = devopsFeatureName;
        }

        public bool IsDevopsOption(ICommandLineOption option)
        {
            // A null option or a null name gives false; ToLower here uses the current culture.
            return option?.Name?.ToLower() == "devops";
        }

        public void Validate(ICommandLine cmd)
        {
            if (cmd.HasOption("devops") && 
                !ServiceManager.Features.IsAvailable(_devopsFeatureName))
            {
                throw new NotSupportedFeatureException(SR.DevopsIsNotSupportedCmdText);
            }
        }
    }
}
