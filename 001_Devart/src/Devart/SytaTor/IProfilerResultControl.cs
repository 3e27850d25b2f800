using Devart.Shell;

namespace Devart.SytaTor
{
    /// <summary>
    /// This interface defines properties and methods, which 
    /// have access "SqlProfilerResult" control.
    /// </summary>
    public interface IProfilerResultControl: IClipboardUser
    {
        /// <summary>
        /// Can select all data from control?
        /// </summary>
        bool CanSelectAll { get;}

        /// <summary>
        /// Can print profiler info?
        /// </summary>
        bool CanPrint { get;}

        /// <summary>
        /// Print info.
        /// </summary>
        void Print();

        /// <summary>
        /// Select all data from control.
        /// </summary>
        void SelectAll();

        /// <summary>
        /// Show profiler info in control.
        /// </summary>
        /// <param name="profilerResult">Profiler results.</param>
        /// <param name="headerText">Header text.</param>
        void ShowInfo(SqlProfilerResult profilerResult, string headerText);
    }
}
