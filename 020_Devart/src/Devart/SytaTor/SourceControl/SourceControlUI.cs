/*
 * Registers a "SourceControl" command group for the given module through the shell's command
 * service, then adds the eleven source control commands to that group, each with the "Database"
 * argument, resource text for its caption and tooltip, a number and a CommandBehaviour.
 */
using System;
using System.Runtime.CompilerServices;
using Devart.SytaTor.VersionControl;
using Devart.Shell;

namespace Devart.SytaTor.SourceControl
{
    internal static class SourceControlUI
    {
        static Guid dbDevOpsModuleId = Guid.Empty;

        /// <summary>
        /// Nothing here checks moduleId or looks for existing commands, so each call registers the
        /// group and adds all eleven commands.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetupUI(Guid moduleId)
        {
            var commandService = ServiceManager.Commands;

            // One group name is shared by the registration and every AddCommand call, so changing
            // it here moves them all together.
            string groupName = "SourceControl";

            commandService.RegisterCommandGroup(groupName, moduleId);

            // Commands that have no separate tooltip resource pass their caption text twice, as
            // here and in LinkDatabase, UnlinkDatabase, LinkDatabaseMenu and EditLink.
            commandService.AddCommand("SourceControlMenu"   , groupName, "Database", SourceControlSR.DbDatabase_SourceControlMenuCmdText, SourceControlSR.DbDatabase_SourceControlMenuCmdText            , -1,   CommandBehaviour.ChangeImage);
            commandService.AddCommand("LinkDatabase"        , groupName, "Database", SourceControlSR.DbDatabase_LinkDatabaseCmdText  , SourceControlSR.DbDatabase_LinkDatabaseCmdText              , 2701, CommandBehaviour.ChangeImage);
            commandService.AddCommand("NewSourceControlDocument", groupName,"Database", SourceControlSR.NewSourceControlDocumentCmdText, SourceControlSR.NewSourceControlDocumentCmdToolTip        , 2700, CommandBehaviour.ChangeImage);
            commandService.AddCommand("CommitChanges"       , groupName, "Database", SourceControlSR.CommitCmdText                   , SourceControlSR.CommitCmdToolTip                             , 2703, CommandBehaviour.None);
            commandService.AddCommand("GetLatestChanges"    , groupName, "Database", SourceControlSR.GetLatestCmdText                , SourceControlSR.GetLatestCmdToolTip                          , 2704, CommandBehaviour.None);
            // ObjectCommitChanges and ObjectGetLatestChanges reuse the text, tooltip and number of
            // CommitChanges and GetLatestChanges, so each pair differs only in its command name.
            commandService.AddCommand("ObjectCommitChanges" , groupName, "Database", SourceControlSR.CommitCmdText                   , SourceControlSR.CommitCmdToolTip                             , 2703, CommandBehaviour.None);
            commandService.AddCommand("ObjectGetLatestChanges", groupName, "Database", SourceControlSR.GetLatestCmdText             , SourceControlSR.GetLatestCmdToolTip                          , 2704, CommandBehaviour.None);
            commandService.AddCommand("ChangesHistory"      , groupName, "Database", SourceControlSR.ChangesHistoryCmdText           , SourceControlSR.ChangesHistoryCmdToolTip                     , 2705, CommandBehaviour.ChangeImage);
            commandService.AddCommand("UnlinkDatabase"      , groupName, "Database", SourceControlSR.DbDatabase_UnlinkDatabaseCmdText, SourceControlSR.DbDatabase_UnlinkDatabaseCmdText              , 2702, CommandBehaviour.ChangeImage);

            // LinkDatabaseMenu repeats the text and number of LinkDatabase but uses
            // CommandBehaviour.None instead of ChangeImage.
            commandService.AddCommand("LinkDatabaseMenu"    , groupName, "Database", SourceControlSR.DbDatabase_LinkDatabaseCmdText  , SourceControlSR.DbDatabase_LinkDatabaseCmdText              , 2701, CommandBehaviour.None);
            commandService.AddCommand("EditLink"            , groupName, "Database", SourceControlSR.EditLinkCmdText                 , SourceControlSR.EditLinkCmdText                              , 3514, CommandBehaviour.None);
        }
    }
}
