/*
 * Defines the numeric process exit codes. 30 covers project files, 40 and 41 cover connection
 * failures, and the values from 100 upward cover comparison results and error kinds.
 */
namespace Devart.SytaTor
{
    public class CommandLineExitCodes
    {
        public const int ProjectFileCorrupted = 30;
        public const int ServerConnectionFail = 40;
        public const int VersionControlConnectionFail = 41;
        public const int DatabasesIdentical = 100;
        public const int DatabasesNotIdentical = 101;
        public const int DeploymentWarnings = 102;
        public const int ExecutionError = 103;
        public const int ParserError = 104;
        public const int ResourceUnavailable = 105;
        public const int IOError = 106;
        public const int FailedToCreateReport = 107;        
        public const int NoObject = 108;
    }
}
