/*
 * Contract that the compare view binds to and writes into. It holds the link and compare commands,
 * and server and database names for both sides. Its busy flags block drops, and the write-only
 * SourceNode and TargetNode receive dropped database nodes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Devart.SytaTor.Integration.Interfaces;

namespace Devart.SytaTor.Integration
{
    internal interface IAddInCompareControlViewModel
    {
        ICommand DevartCommand { get; }

        ICommand HelpCommand { get; }

        ICommand SupportCommand { get; }

        ICommand ForumCommand { get; }

        ICommand BlogCommand { get; }

        ICommand CompareCommand { get; }

        ICommand OrderCommand { get; }

        string SourceServer { get; set; }

        string SourceDatabase { get; set; }

        string TargetServer { get; set; }

        string TargetDatabase { get; set; }

        bool IsSourceBusy { get; }

        bool IsTargetBusy { get; }

        IDbExplorerNode SourceNode {  set; }

        IDbExplorerNode TargetNode { set; }

        bool SourceControlInstalled { get; }
    }
    
}
