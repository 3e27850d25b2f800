using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;

namespace Devart.Shell.Vs {
	// 
	// Summary:
	//     Exposes methods that allow the command routing object aggregation mechanism to
	//     add command objects and comming routings to the command manager.
	[Guid("8F5F8F38-9EB1-4783-B110-AC9283934B22")]
	public interface IVsCommandService {
		// 
		// Summary:
		//     Adds a routing for a specified command group. Indicates either a menu entry or
		//     a toolbar button.
		//
		// Parameters:
		//   groupId:
		//     A System.Guid that represents the group identifier. Indicates either a menu entry
		//     or a toolbar button.
		//
		//   commandId:
		//     A System.Int32 that represents the command identifier.
		//
		//   commandName:
		//     A System.String that represents the command name.
		//
		//   commandGroup:
		//     A System.String that represents the command group.
		//
		// Returns:
		//     true if the command is successfully added; false otherwise.
		bool AddCommand(Guid groupId, int commandId, string commandName, string commandGroup);
		//
		// Summary:
		//     Retrieves the status information for a specified command.
		//
		// Parameters:
		//   pguidCmdGroup:
		//     A unique identifier of the command group. The pguidCmdGroup parameter can be
		//     any of the command set guids supported by the development environment or a customized
		//     guid generated for a set of custom commands.
		//
		//   cCmds:
		//     The number of commands in the prgCmds array.
		//
		//   prgCmds:
		//     An array of OLECMD structures that indicate the commands to query. When the
		//     method returns, each structure in this array also contains the status information
		//     for the corresponding command.
		//
		//   pCmdText:
		//     Pointer to an OLECMDTEXT structure in which to return name and/or status information
		//     of a single command. This parameter is typically used to supply information about
		//     custom commands. Is null if not used.
		//
		//   commandTarget:
		//     Technology-specific aggregation target.
		//
		//   secondaryTarget:
		//     Fixed aggregation target. The command manager will aggregate this down into the
		//     technology target when seeking a handler.
		//
		//   HRESULT:
		//     If successful, returns S_OK; otherwise, returns an OLE-defined error code.
		int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText, ICommandTarget commandTarget, ICommandTarget secondaryTarget);
		//
		// Summary:
		//     Executes a specified command or displays help for a command.
		//
		// Parameters:
		//   pguidCmdGroup:
		//     Unique identifier of the command group. The pguidCmdGroup parameter can be any
		//     of the command set guids supported by the development environment or a customized
		//     guid generated for a set of custom commands.
		//
		//   nCmdID:
		//     Command to be executed.
		//
		//   nCmdexecopt:
		//     Values taken from the Microsoft.VisualStudio.OLE.Interop.OLECMDEXECOPT enumeration
		//     describe how the object should execute the command.
		//
		//   pvaIn:
		//     Pointer to a VARIANTARG structure containing input n nCmdexecopt's arguments.
		//
		//   pvaOut:
		//     Pointer to a VARIANTARG structure to receive command output. Typically this
		//     is a null.
		//
		//   commandTarget:
		//     Technology-specific aggregation target.
		//
		//   secondaryTarget:
		//     Fixed aggregation target. The command manager will aggregate this down into
		//     the technology target when seeking a handler.
		//
		// Returns:
		//     HRESULT.
		int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut, ICommandTarget commandTarget, ICommandTarget secondaryTarget);
	}
}
