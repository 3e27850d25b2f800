/*
 * Plugs the SQL Server completion features into the shell under the SQL provider id. It maps
 * option page ids to SQL option pages, and it supplies the SQL Server option group and
 * auto-refresh manager. SetupUI registers the ZalbeLiaSqlServer command group with the
 * InsertSemicolons command. Attach binds that command to its invoke and update handlers. The group
 * name used there matches OptionGroupId.
 */
using System;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	/// <summary>
	/// SetupUI reads this value through GetType().GUID as the command group's id.
	/// </summary>
	[Guid("57D9A6F4-C4A9-4E16-8089-BD53B118026A")]
	public class SqlServerCompleteModule : ZalbeLiaBaseModule
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlServerCompleteModule()
			: base(Constants.SqlProviderId)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IOptionPage CreateOptionPage(string id)
		{
			// Both general ids build the same page class and differ only in the boolean flag;
			// unknown ids fall through to the base.
			if (id == "General")
				return new GeneralOptionPages.SqlGeneralOptionPage(this.OptionGroupId, false);
			if (id == "GeneralPOS")
				return new GeneralOptionPages.SqlGeneralOptionPage(this.OptionGroupId, true);
			if (id == "Advanced")
				return new AdvancedOptionPages.SqlAdvancedOptionPage(this.OptionGroupId);
			return base.CreateOptionPage(id);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetupUI()
		{
			base.SetupUI();
			ServiceManager.Commands.RegisterCommandGroup("ZalbeLiaSqlServer", this.GetType().GUID);
			ServiceManager.Commands.AddCommand("InsertSemicolons", "ZalbeLiaSqlServer", "Edit",
				ZalbeLiaSR.InsertSemicolonsCmdText, ZalbeLiaSR.InsertSemicolonsCmdTooltip, -1,
				CommandBehaviour.Global | CommandBehaviour.Cached);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Attach()
		{
			base.Attach();

			// Invoking runs InsertSemicolons_Invoke; status updates go through
			// RedirectUpdateCommmand.
			RegisterCommandHandlers("InsertSemicolons", "ZalbeLiaSqlServer", new CommandHandler(InsertSemicolons_Invoke),
				new CommandHandler(RedirectUpdateCommmand));
		}

		protected override string OptionGroupId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return "ZalbeLiaSqlServer"; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override ZalbeLiaOptionGroup CreateOptionGroup()
		{
			return new SqlServerCompleteOptionGroup();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override AutoRefreshManager CreateRefreshManager()
		{
			return new SqlServerAutoRefresh.SqlServerAutoRefreshManager();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InsertSemicolons_Invoke(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance)
		{
			// Delegates to the text editor's progress command, which receives a new semicolon
			// insertion operation and the message to report on syntax errors.
			ServiceManager.Commands.InvokeCommand("StartProgressOperation", "TextEditor",
				new SemicolonInsertion.SemicolonInsertionOperation() { SyntaxErrorMessage = Devart.SytaTor.SqlServer.SqlLanguageServiceSR.InsertingSemicolonsSyntaxErrors });
		}
	}
}
