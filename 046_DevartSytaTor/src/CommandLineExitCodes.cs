/*
 * Numeric process exit codes for command-line runs: the low values report argument, project-file
 * and connection failures, and the 100 range reports comparison outcomes and run-time failures.
 */
namespace Devart.SytaTor
{
    public class CommandLineExitCodes
    {        
        public const int UnsatisfiedArgumentDependecy = 12;        
        /// <summary>
        /// CommandLineOptionsReader reports this code when a value reader throws.
        /// </summary>
        public const int InvalidArgumentValue = 15;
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
