/*
 * Registers the add-in's menu commands with the shared command service and binds each to an
 * execute handler and, for most of them, a status handler that sets visibility and enabled state.
 * AddCommands must run before RegisterCommandHandlers, so each name and group pair already exists
 * when its handlers attach. The four new-document commands go through OpenDocument, which opens
 * nothing while no database provider is installed. The comparison commands resolve a wizard and a
 * comparison object from the first provider's container and pass in the current connection as the
 * source. Other commands forward themselves to another group, look up a connection, or delegate to
 * helper types.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Forms;

using Devart.SytaTor;
using Devart.SytaTor.Compare;
using Devart.SytaTor.Data;
using Devart.SytaTor.DataEditor;
using Devart.SytaTor.DatabaseDiagram;
using Devart.SytaTor.Design;
using Devart.SytaTor.Design.DxDiagram;
using Devart.SytaTor.Math;
using Devart.SytaTor.Profiler;
using Devart.Shell;
using Devart.SytaTor.Structure;
using Devart.Shell.Utils;
using Devart.SytaTor.UI;
using Devart.Shell.Vs;
using Devart.Shell.Vs.Properties;
using Devart.SytaTor.Utils;
using Devart.SytaTor.Visualizer;
using Devart.Shell.Vs.Editors;
using SR=Devart.SytaTor.SR;

using EnvDTE;
using EnvDTE80;

using Microsoft.CSharp.RuntimeBinder;

using Microsoft.VisualStudio.Shell.Interop;

namespace VsEditors
{
	/// <summary>
	/// Registers the add-in's menu commands and binds their handlers; every command bound in RegisterCommandHandlers
	/// must first be added in AddCommands under the same name and group.
	/// </summary>
	internal sealed class AddInCommands
	{
		/// <summary>
		/// Adds the commands to the command service. Name and group here must match the pairs
		/// passed to RegisterCommandHandlers in RegisterCommandHandlers, or the handlers never attach.
		/// </summary>
		public static void AddCommands( )
		{
			// Every command goes in the SytaTorVs group except NewObjectNew, and the third
			// argument places each under File, View or Compare.
			ICommandService commands = ServiceManager.Commands;
			commands.AddCommand( "NewSql", "SytaTorVs", "File", Devart.SytaTor.SR.NewSqlEditorCmdText, Devart.SytaTor.SR.NewSqlEditorCmdToolTip, 1000, CommandBehaviour.Shortcut );
			commands.AddCommand( "NewQuery", "SytaTorVs", "File", Devart.SytaTor.SR.NewQueryBuilderCmdText, Devart.SytaTor.SR.NewQueryBuilderCmdToolTip, 1002, CommandBehaviour.Shortcut );
			commands.AddCommand( "NewDatabaseDiagram", "SytaTorVs", "File", Devart.SytaTor.DatabaseDiagramSR.NewDatabaseDiagramCmdText, Devart.SytaTor.DatabaseDiagramSR.NewDatabaseDiagramCmdToolTip, 1019, CommandBehaviour.Shortcut );
			commands.AddCommand( "NewObject", "SytaTorVs", "File", Devart.SytaTor.SR.NewObjectNewCmdText, Devart.SytaTor.SR.NewObjectNewCmdToolTip, 1004, CommandBehaviour.IgnoreProject );
			// Same caption and number as NewObject but in the Standard group, so the command also
			// shows outside the SytaTorVs group; both run OnNewObject.
			commands.AddCommand( "NewObjectNew", "Standard", "File", Devart.SytaTor.SR.NewObjectNewCmdText, Devart.SytaTor.SR.NewObjectNewCmdToolTip, 1004, CommandBehaviour.IgnoreProject );
			// NewReport, FindObject and SnippetManager pass empty caption and tooltip and -1;
			// their handlers only open a document or forward the command elsewhere.
			commands.AddCommand( "NewReport", "SytaTorVs", "File", string.Empty, string.Empty, -1, CommandBehaviour.Shortcut );
			commands.AddCommand( "FindObject", "SytaTorVs", "File", string.Empty, string.Empty, -1, CommandBehaviour.Shortcut );
			commands.AddCommand( "SnippetManager", "SytaTorVs", "File", string.Empty, string.Empty, -1, CommandBehaviour.Shortcut );
			// Each view-page command is bound to OnViewPage and OnViewPageStatus, so a new page
			// added here also needs a matching line in RegisterCommandHandlers. Several share a
			// caption: Merge, Constraints, Indexes and Data all use the Data caption.
			commands.AddCommand( "General", "SytaTorVs", "View", Devart.Shell.GlossaryRes.General, string.Empty, -1, CommandBehaviour.DelayClick );
			commands.AddCommand( "PageTriggerOptions", "SytaTorVs", "View", Devart.Shell.GlossaryRes.Event, string.Empty, -1, CommandBehaviour.Undo );
			commands.AddCommand( "Merge", "SytaTorVs", "View", Devart.Shell.GlossaryRes.Data, string.Empty, -1, CommandBehaviour.Undo );
			commands.AddCommand( "Constraints", "SytaTorVs", "View", Devart.Shell.GlossaryRes.Data, string.Empty, -1, CommandBehaviour.Undo );
			commands.AddCommand( "Indexes", "SytaTorVs", "View", Devart.Shell.GlossaryRes.Data, string.Empty, -1, CommandBehaviour.Undo );
			commands.AddCommand( "Code", "SytaTorVs", "View", Devart.Shell.GlossaryRes.Code, string.Empty, -1, CommandBehaviour.DelayClick );
			commands.AddCommand( "Design", "SytaTorVs", "View", Devart.Shell.GlossaryRes.Design, string.Empty, -1, CommandBehaviour.DelayClick );
			commands.AddCommand( "Data", "SytaTorVs", "View", Devart.Shell.GlossaryRes.Data, string.Empty, -1, CommandBehaviour.Undo );
			commands.AddCommand( "Profiler", "SytaTorVs", "View", string.Empty, string.Empty, -1, CommandBehaviour.Undo );
			commands.AddCommand( "PageOptions", "SytaTorVs", "View", string.Empty, string.Empty, -1, CommandBehaviour.DelayClick );
			commands.AddCommand( "PartitionClause", "SytaTorVs", "View", string.Empty, string.Empty, -1, CommandBehaviour.Undo );
			commands.AddCommand( "Columns", "SytaTorVs", "View", string.Empty, string.Empty, -1, CommandBehaviour.Undo );
			commands.AddCommand( "PivotGrid", "SytaTorVs", "View", Devart.SytaTor.PivotGridSR.PivotGridCaption, string.Empty, -1, CommandBehaviour.Undo );
			// Both comparison commands are shown and enabled only while exactly one provider is
			// installed; see OnComparisonStatus.
			commands.AddCommand( "DataComparison", "SytaTorVs", "Compare", string.Empty, string.Empty, -1, CommandBehaviour.DelayExecute );
			commands.AddCommand( "SchemaComparison", "SytaTorVs", "Compare", string.Empty, string.Empty, -1, CommandBehaviour.DelayExecute );
		}

		/// <summary>
		/// Binds execute and status handlers to the commands added in AddCommands. A null status handler
		/// leaves the command's state as the service sets it.
		/// </summary>
		public static void RegisterCommandHandlers( ICommandTarget target )
		{
			// OnNewSqlStatus computes the same state as OnNewDocumentStatus: always visible,
			// enabled only when at least one provider is installed.
			target.RegisterCommandHandlers( "NewSql", "SytaTorVs", OnNewSql, OnNewSqlStatus );
			target.RegisterCommandHandlers( "NewQuery", "SytaTorVs", OnNewQuery, OnNewDocumentStatus );
			target.RegisterCommandHandlers( "NewDatabaseDiagram", "SytaTorVs", OnNewDatabaseDiagram, OnNewDocumentStatus );
			// The null is cast to CommandHandler to give the argument a delegate type; these three
			// commands keep whatever state the service gives them.
			target.RegisterCommandHandlers( "FindObject", "SytaTorVs", OnFindObject, ( CommandHandler )null );
			target.RegisterCommandHandlers( "SnippetManager", "SytaTorVs", OnSnippetManager, ( CommandHandler )null );
			target.RegisterCommandHandlers( "General", "SytaTorVs", OnViewPage, OnViewPageStatus );
			target.RegisterCommandHandlers( "PageTriggerOptions", "SytaTorVs", OnViewPage, OnViewPageStatus );
			target.RegisterCommandHandlers( "Merge", "SytaTorVs", OnViewPage, OnViewPageStatus );
			target.RegisterCommandHandlers( "Constraints", "SytaTorVs", OnViewPage, OnViewPageStatus );
			target.RegisterCommandHandlers( "Indexes", "SytaTorVs", OnViewPage, OnViewPageStatus );
			target.RegisterCommandHandlers( "PageOptions", "SytaTorVs", OnViewPage, OnViewPageStatus );
			target.RegisterCommandHandlers( "Code", "SytaTorVs", OnViewPage, OnViewPageStatus );
			target.RegisterCommandHandlers( "Design", "SytaTorVs", OnViewPage, OnViewPageStatus );
			target.RegisterCommandHandlers( "Data", "SytaTorVs", OnViewPage, OnViewPageStatus );
			target.RegisterCommandHandlers( "Profiler", "SytaTorVs", OnViewPage, OnViewPageStatus );
			target.RegisterCommandHandlers( "PartitionClause", "SytaTorVs", OnViewPage, OnViewPageStatus );
			target.RegisterCommandHandlers( "Columns", "SytaTorVs", OnViewPage, OnViewPageStatus );
			target.RegisterCommandHandlers( "PivotGrid", "SytaTorVs", OnViewPage, OnViewPageStatus );
			target.RegisterCommandHandlers( "NewReport", "SytaTorVs", OnNewReport, ( CommandHandler )null );
			// NewObject and NewObjectNew share both handlers; NewObjectNew must be bound under
			// Standard to match the group it was added in.
			target.RegisterCommandHandlers( "NewObject", "SytaTorVs", OnNewObject, OnNewObjectStatus );
			target.RegisterCommandHandlers( "NewObjectNew", "Standard", OnNewObject, OnNewObjectStatus );
			target.RegisterCommandHandlers( "DataComparison", "SytaTorVs", OnDataComparison, OnComparisonStatus );
			target.RegisterCommandHandlers( "SchemaComparison", "SytaTorVs", OnSchemaComparison, OnComparisonStatus );

			Jq.iRT( target );
		}

		private static void OnNewReport( ICommand command, ref CommandStatus status, object parameter )
		{
			// The moniker is built from an empty name and the .rdb extension and opened in Code
			// view; OpenDocument shows a message instead if no provider is installed.
			OpenDocument( DocumentUtils.GenerateMoniker( string.Empty, ".rdb" ), "Code" );
		}

		private static void OnFindObject( ICommand command, ref CommandStatus status, object parameter )
		{
			// Forwards the command by its own name to the SytaTor group, so the work is done by
			// whatever handles that pair.
			ServiceManager.Commands.InvokeCommand( command.Name, "SytaTor", Guid.Empty );
		}

		private static void OnSnippetManager( ICommand command, ref CommandStatus status, object parameter )
		{
			// Forwards under the same command name to the CodeSnippets group, as OnFindObject does
			// for SytaTor.
			ServiceManager.Commands.InvokeCommand( command.Name, "CodeSnippets", Guid.Empty );
		}

		/// <summary>
		/// Every view-page command shares this handler and the status one below, so the command
		/// object passed in is what tells the pages apart.
		/// </summary>
		private static void OnViewPage( ICommand command, ref CommandStatus status, object parameter )
		{
			AFm.eGA( command, ref status );
		}

		private static void OnViewPageStatus( ICommand command, ref CommandStatus status, object parameter )
		{
			AFm.FGL( command, ref status );
		}

		private static void OnNewSql( ICommand command, ref CommandStatus status, object parameter )
		{
			// OnNewQuery uses the same moniker helper with Design instead of Code, so the two
			// commands differ only by view.
			OpenDocument( DocumentUtils.GenerateSqlMoniker( string.Empty, "Code" ), "Code" );
			// Status is reset whether or not a document opened, since OpenDocument reports its own
			// failures.
			status = default( CommandStatus );
		}

		private static void OnNewSqlStatus( ICommand command, ref CommandStatus status, object parameter )
		{
			command.Visible = true;
			// A count of 0 means no database provider is installed; OpenDocument repeats this
			// test, which also covers NewReport, a command with no status handler.
			command.Enabled = ServiceManager.GetService<IDatabaseProviderService>().Count != 0;
			status = default( CommandStatus );
		}

		private static void OnNewQuery( ICommand command, ref CommandStatus status, object parameter )
		{
			OpenDocument( DocumentUtils.GenerateSqlMoniker( string.Empty, "Design" ), "Design" );
		}

		private static void OnNewDocumentStatus( ICommand command, ref CommandStatus status, object parameter )
		{
			command.Visible = true;
			command.Enabled = ServiceManager.GetService<IDatabaseProviderService>().Count != 0;
			status = default( CommandStatus );
		}

		private static void OnNewDatabaseDiagram( ICommand command, ref CommandStatus status, object parameter )
		{
			OpenDocument( DocumentUtils.GenerateMoniker( string.Empty, ".dbd" ), "Design" );
		}

		/// <summary>
		/// Shared by the four new-document commands. With no provider it shows a one-button message
		/// and returns without creating anything. Otherwise it creates the document in the given
		/// view and opens a window for it. Any exception from either step is passed to
		/// ServiceManager.HandleException rather than escaping the command handler.
		/// </summary>
		private static void OpenDocument( string moniker, string view )
		{
			try
			{
				if( ServiceManager.GetService<IDatabaseProviderService>().Count == 0 )
				{
					ServiceManager.Messages.ShowCustomMessage( null, Devart.SytaTor.CommonServicesSR.IdeDataConnectionService_NoProviders, null, new string[] { Devart.Shell.GlossaryRes.OkButton }, 0, 0, MessageBoxIcon.Asterisk );
					return;
				}
				IDocument document = ServiceManager.Documents.CreateDocument( moniker, view, Guid.Empty, true, null, null, null );
				// A null document opens no window and shows no message.
				if( document != null )
				{
					ServiceManager.Windows.CreateDocumentWindow( document );
				}
			}
			catch( Exception ex )
			{
				ServiceManager.HandleException( ServiceManager.Shell, ex );
			}
		}

		/// <summary>
		/// Picks a connection in three steps: the current connection, then the provider's default,
		/// then one the user adds after agreeing to a prompt. A Guid parameter restricts the
		/// provider. Any other parameter, including null, leaves Guid.Empty, which accepts the
		/// current connection whatever its provider.
		/// </summary>
		private static void OnNewObject( ICommand command, ref CommandStatus status, object parameter )
		{
			Guid providerGuid = Guid.Empty;
			if( parameter is Guid )
			{
				providerGuid = ( Guid )parameter;
			}
			IDataConnectionService connectionService = ServiceManager.GetService<IDataConnectionService>();
			IDataConnection connection = SytaTorUtils.GetCurrentConnection( true );
			// Example: the parameter names provider A but the current connection uses provider B,
			// so the current connection is dropped and the default for A is fetched instead.
			if( connection == null || ( providerGuid != Guid.Empty && connection.Provider != providerGuid ) )
			{
				connection = connectionService.GetDefaultConnection( providerGuid );
			}
			if( connection == null )
			{
				// If the user declines, or adding a connection yields null, the command returns
				// without creating an object.
				if( ServiceManager.Messages.AskQuestion( null, Devart.SytaTor.StudioSR.ConnectionRequired ) )
				{
					connection = connectionService.PromptAndAddConnection( providerGuid, true );
				}
				if( connection == null )
				{
					return;
				}
			}
			connection.ConnectionSupport.CreateDatabaseObject();
			status = default( CommandStatus );
		}

		/// <summary>
		/// Unlike the document commands, this one is always visible and enabled, because
		/// OnNewObject asks for a connection itself when none exists.
		/// </summary>
		private static void OnNewObjectStatus( ICommand command, ref CommandStatus status, object parameter )
		{
			command.Visible = true;
			command.Enabled = true;
			status = default( CommandStatus );
		}

		private static void OnSchemaComparison( ICommand command, ref CommandStatus status, object parameter )
		{
			// Index 0 is the sole provider, because OnComparisonStatus enables this command only
			// when exactly one is installed.
			Guid providerGuid = ServiceManager.GetService<IDatabaseProviderService>()[ 0 ].Guid;
			// The container is cast to IIocContainerBuilder to ask whether the CompareNew
			// ISchemaComparison is registered. If it is, the wizard gets that type; otherwise it
			// gets the ISchemaComparison imported at the top of the file.
			IIocContainerBuilder containerBuilder = ( IIocContainerBuilder )ServiceManager.GetContainer( providerGuid ).Resolve<IComparisonService>().Container;
			if( containerBuilder.IsRegistered<Devart.SytaTor.CompareNew.ISchemaComparison>() )
			{
				RunComparisonWizard<ISchemaComparisonWizard, Devart.SytaTor.CompareNew.ISchemaComparison>( providerGuid );
			}
			else
			{
				RunComparisonWizard<ISchemaComparisonWizard, ISchemaComparison>( providerGuid );
			}
		}

		private static void OnDataComparison( ICommand command, ref CommandStatus status, object parameter )
		{
			RunComparisonWizard<IDataComparisonWizard, IDataComparison>( ServiceManager.GetService<IDatabaseProviderService>()[ 0 ].Guid );
		}

		private static void OnComparisonStatus( ICommand command, ref CommandStatus status, object parameter )
		{
			IDatabaseProviderService providerService = ServiceManager.GetService<IDatabaseProviderService>();
			// Enabled and Visible are both true only when exactly one provider is installed; with
			// none or several, the comparison commands are hidden.
			command.Enabled = command.Visible = ( providerService.Count == 1 );
		}

		/// <summary>
		/// Resolves the wizard and the comparison from the provider's comparison container. The
		/// resolved wizard must implement IWizard and IPropertyProvider, since it is cast to both.
		/// </summary>
		private static void RunComparisonWizard<TWizard, TComparison>( Guid providerGuid )
		{
			IWizard wizard = null;
			IIocContainer container = ServiceManager.GetContainer( providerGuid ).Resolve<IComparisonService>().Container;
			try
			{
				wizard = ( IWizard )container.Resolve<TWizard>();
			}
			catch( Exception ex )
			{
				// An OperationAbortedException carried as the inner exception of the resolve
				// failure ends the command quietly; any other failure is rethrown with its
				// original stack.
				if( ex.InnerException is OperationAbortedException )
				{
					return;
				}
				throw;
			}
			IPropertyProvider wizardProperties = ( IPropertyProvider )wizard;
			wizardProperties.SetProperty( "Comparison", container.Resolve<TComparison>() );
			// The current connection becomes the source only when it belongs to the same provider.
			// Its database is set as SourceSchema only when non-empty; otherwise SourceSchema is
			// not set.
			IDataConnection connection = SytaTorUtils.GetCurrentConnection( false );
			if( connection != null && connection.Provider == providerGuid )
			{
				wizardProperties.SetProperty( "SourceDataConnectionSupport", connection.ConnectionSupport );
				if( !string.IsNullOrEmpty( connection.ConnectionSupport.Database ) )
				{
					wizardProperties.SetProperty( "SourceSchema", connection.ConnectionSupport.Database );
				}
			}
			wizard.Execute();
		}
	}
}
