/*
 * Holds the exit code and error text of a process run, and Result adds its output; ErrorDetails
 * falls back to Output when the error text is empty.
 */
namespace Devart.SytaTor.VersionControl.Clients.Git
{
    class PartialResult
    {
        public PartialResult(int code, string error)
        {
            ExitCode = code;
            Error = error;
        }

        public int ExitCode { get; }
        public string Error { get; }
        public virtual string ErrorDetails => Error;
    }

    class Result : PartialResult
    {
        public Result(int code, string error, string output)
            : base(code, error)
        {
            Output = output;
        }
        public string Output { get; }
        /// <summary>
        /// Error must not be null here, because its Length is read.
        /// </summary>
        public override string ErrorDetails => base.ErrorDetails.Length > 0 ? base.ErrorDetails : Output;
    }
}
