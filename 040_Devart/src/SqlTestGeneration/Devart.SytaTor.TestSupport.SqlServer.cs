/*
 * Supports tSQLt unit tests on SQL Server: it handles the "test" name prefix, builds create or
 * alter scripts for test procedures, opens a test procedure in a SQL editor, loads tests and runs
 * them, and uninstalls the framework after asking the user. The helpers get the repository, test
 * runner, status bar and message services from the shell's service manager. The script templates
 * are format strings with positional placeholders that callers fill with string.Format. A user
 * control listens for property change events on a destination control and shows an error panel
 * while the chosen connection's server is not supported.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.Controls;

#region Namespace SqlTestGeneration
namespace SqlTestGeneration
{
	/// <summary>
	///Provides helper methods for creating, opening, running and removing tSQLt tests.
	///</summary>
	internal static class TestSupportHelpers
	{
		/// <summary>
		///Determines whether the name starts with the "test" prefix.
		///</summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static System.Boolean HasTestPrefix(System.String name)
		{
			// Ordinal comparison is case-sensitive, so "testAdd" matches while "TestAdd", "" and
			// null do not.
			return !string.IsNullOrEmpty(name) && name.StartsWith("test", StringComparison.Ordinal);
		}

		/// <summary>
		///Determines whether the object is a test procedure.
		///</summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static System.Boolean IsTestProcedure(Devart.SytaTor.IDbObjectModel test)
		{
			// Only procedure objects with the prefix count, and a null model yields false instead
			// of throwing here.
			return test != null && test.Type == Devart.SytaTor.DbObjectType.Procedure && HasTestPrefix(test.Name);
		}

		/// <summary>
		///Returns the object name without the "test" prefix.
		///</summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static System.String GetTestName(Devart.SytaTor.IDbObjectModel test)
		{
			// Objects that are not test procedures keep their full name.
			if (!IsTestProcedure(test))
				return test.Name;

			// IsTestProcedure has confirmed the prefix, so this removes exactly four characters:
			// "testAdd" becomes "Add".
			return test.Name.Substring("test".Length);
		}

		/// <summary>
		///Guarantees that the name is prefixed with "test".
		///</summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static System.String EnsureTestPrefix(System.String name)
		{
			// The prefix is added with a space, so "Add" becomes "test Add" and null becomes "test
			// ". A name that already has the prefix comes back unchanged, so repeated calls add
			// nothing more.
			if (!HasTestPrefix(name))
				return "test " + name;

			return name;
		}

		/// <summary>
		///Opens the specified test procedure in a SQL document.
		///</summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static async void OpenTestProcedureAsync(Devart.SytaTor.IDbObjectModel test)
		{
			// As an async void method it cannot be awaited by callers. It returns quietly when the
			// repository reports no test framework for this object.
			if (!await Devart.Shell.ServiceManager.GetService<MetadataServices.IRepositoryService>().HasTestFramework(test))
				return;

			// The object's location must be an IServerLocation, because any other location makes
			// this cast throw.
			var connection = ((Devart.SytaTor.IServerLocation)test.Location).Connection;
			var container = Devart.Shell.ServiceManager.GetContainer(Devart.Shell.Constants.SqlProviderId);
			// The model is turned into a database object through the SQL provider's container,
			// using the connection's server information.
			var dbObject = Devart.Shell.IocContainerExtentions.Resolve<Devart.SytaTor.DbObjects.IDbObjectTransformer>(container).ToDbObjectFromModel(container, test, connection.ServerInformation);

			var provider = Devart.Shell.IocContainerExtentions.Resolve<Devart.SytaTor.IOpenSqlDocumentProvider>(container);
			// The editor opens in the database taken from the model, not necessarily the
			// connection's current database.
			provider.OpenSqlDocument(dbObject, connection, Devart.SytaTor.DbObjectModels.ModelUtils.GetDatabaseName(test));
		}

		/// <summary>
		///Builds the script that creates or alters a test procedure.
		///</summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static System.String BuildTestProcedureScript(System.Boolean create, System.String database, System.String schema, System.String name)
		{
			// Placeholders are {0} database, {1} the CREATE or ALTER keyword, {2} schema and {3}
			// procedure name. For example, (true, "Db", "MathTests", "Add") produces "USE [Db];
			// ... CREATE PROCEDURE [MathTests].[test Add]".
			return string.Format(CultureInfo.InvariantCulture, SqlTemplates.ScriptTemplates.CreateTestProcedureTemplate,
				database, create ? "CREATE" : "ALTER", schema, EnsureTestPrefix(name));
		}

		/// <summary>
		///Retrieves and runs all tests of the specified database.
		///</summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static async void ShowTestsAsync(Devart.SytaTor.IDataConnectionSupport support, System.String database)
		{
			var statusBar = Devart.Shell.ServiceManager.StatusBar;

			// The status text is shown only while the tests load. It is cleared before the result
			// is checked, so it is gone on both branches.
			statusBar.SetText(Devart.SytaTor.SqlServer.TestSupportSR.RetrievingTests);
			var tests = await Devart.Shell.ServiceManager.GetService<MetadataServices.IRepositoryService>().LoadChildObjects(support, database);
			statusBar.Clear();

			// A null result is taken to mean the framework is missing. An empty but non-null
			// collection still goes to the runner.
			if (tests == null)
				Devart.Shell.ServiceManager.Messages.ShowError(Devart.Shell.ServiceManager.MainWindow,
					Devart.SytaTor.SqlServer.TestSupportSR.NoFramework);
			else
				Devart.Shell.ServiceManager.GetService<TestRunnerContracts.ITestRunner>().RunTests(tests);
		}

		/// <summary>
		///Runs the tests of the specified test class.
		///</summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static async void RunTestClassAsync(Devart.SytaTor.IDataConnectionSupport support, System.String database, System.String testClass)
		{
			var repository = Devart.Shell.ServiceManager.GetService<MetadataServices.IRepositoryService>();

			// Each of the two checks below stops with the same NoTestsToRun error shown over the
			// main window.
			var databaseModel = await repository.LoadDatabase(support, database);
			if (databaseModel == null)
			{
				Devart.Shell.ServiceManager.Messages.ShowError(
					Devart.Shell.ServiceManager.MainWindow, Devart.SytaTor.SqlServer.TestSupportSR.NoTestsToRun);
				return;
			}

			var schemas = await repository.LoadSchemas(support, database);
			// A test class is a schema, and its name is matched with ordinal, case-sensitive
			// equality.
			if (schemas.FirstOrDefault(schema => schema.Name == testClass) == null)
			{
				Devart.Shell.ServiceManager.Messages.ShowError(
					Devart.Shell.ServiceManager.MainWindow, Devart.SytaTor.SqlServer.TestSupportSR.NoTestsToRun);
				return;
			}

			// Only the tests of the one class are loaded and passed to the runner.
			var tests = await repository.LoadChildObjects(support, database, testClass);
			Devart.Shell.ServiceManager.GetService<TestRunnerContracts.ITestRunner>().RunTests(tests);
		}

		/// <summary>
		///Asks for confirmation and uninstalls the tSQLt framework from the specified database.
		///</summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static async System.Threading.Tasks.Task<System.Boolean> UninstallTestFrameworkAsync(Devart.SytaTor.IDataConnectionSupport support, System.String database)
		{
			// A missing database model is reported as NoFramework with no owner window and returns
			// false.
			var databaseModel = await Devart.Shell.ServiceManager.GetService<MetadataServices.IRepositoryService>().LoadDatabase(support, database);
			if (databaseModel == null)
			{
				Devart.Shell.ServiceManager.Messages.ShowError(
					null, Devart.SytaTor.SqlServer.TestSupportSR.NoFramework);
				return false;
			}

			// The confirmation text includes the database model's secondary version. If the user
			// declines, the method returns false without opening the wizard.
			if (!Devart.Shell.ServiceManager.Messages.AskQuestion(
				null, string.Format(Devart.SytaTor.SqlServer.TestSupportSR.ConfirmUninstall, databaseModel.GetSecondaryVersion())))
				return false;
		
			var wizard = new UninstallTestFramework2.UninstallTestFrameworkWizard(support, database);
			var result = wizard.Execute();

			// The result is true only when the wizard reaches Finish, and false for any other end
			// state.
			return result.State == Devart.Shell.WizardResultState.Finish;
		}
	}
}
#endregion
#region Namespace SqlTemplates
namespace SqlTemplates
{
	/// <summary>
	///Provides SQL script templates for tSQLt.
	///</summary>
	internal static class ScriptTemplates
	{
		/// <summary>
		/// {0} is the database, {1} the schema and {2} the procedure name.
		/// </summary>
		public static System.String DropProcedureTemplate = "USE [{0}]\r\nDROP PROCEDURE [{1}].[{2}];";

		/// <summary>
		/// {0} is the database and {1} the class name inside an N'' literal.
		/// </summary>
		public static System.String DropClassTemplate = "EXEC [{0}].tSQLt.DropClass N'{1}';";

		/// <summary>
		/// {0} is the database, {1} the current class name and {2} the new one.
		/// </summary>
		public static System.String RenameClassTemplate = "EXEC [{0}].tSQLt.RenameClass N'{1}', N'{2}';";

		/// <summary>
		/// The SCHEMA_ID guard makes the script do nothing when the class already exists. GO is a
		/// batch separator for client tools, so the script must be run by something that splits
		/// batches.
		/// </summary>
		public static System.String NewTestClassTemplate = "\r\nUSE [{0}];\r\nGO\r\nIF SCHEMA_ID(N'{1}') IS NULL\r\n  EXEC tSQLt.NewTestClass @ClassName=N'{1}';\r\nGO";

		/// <summary>
		/// BuildTestProcedureScript fills this template, and {1} becomes the CREATE or ALTER
		/// keyword.
		/// </summary>
		public static System.String CreateTestProcedureTemplate = "USE [{0}];\r\nGO\r\nSET ANSI_NULLS ON\r\nGO\r\nSET QUOTED_IDENTIFIER ON\r\nGO\r\n" +
			"--  Comments here are associated with the test.\r\n" +
			"--  For test case examples, see: http://tsqlt.org/user-guide/tsqlt-tutorial/\r\n" +
			"{1} PROCEDURE [{2}].[{3}]\r\nAS\r\nBEGIN\r\n" +
			"  --Assemble\r\n" +
			"  --  This section is for code that sets up the environment. It often\r\n" +
			"  --  contains calls to methods such as tSQLt.FakeTable and tSQLt.SpyProcedure\r\n" +
			"  --  along with INSERTs of relevant data.\r\n" +
			"  --  For more information, see http://tsqlt.org/user-guide/isolating-dependencies/\r\n\r\n" +
			"  --Act\r\n" +
			"  --  Execute the code under test like a stored procedure, function or view\r\n" +
			"  --  and capture the results in variables or tables.\r\n\r\n" +
			"  --Assert\r\n" +
			"  --  Compare the expected and actual values, or call tSQLt.Fail in an IF statement.\r\n" +
			"  --  Available Asserts: tSQLt.AssertEquals, tSQLt.AssertEqualsString, tSQLt.AssertEqualsTable\r\n" +
			"  --  For a complete list, see: http://tsqlt.org/user-guide/assertions/\r\n" +
			"  EXEC tSQLt.Fail 'TODO:Implement this test.'\r\n\r\nEND;";

	}
}
#endregion
#region Namespace Devart.SytaTor.TestSupport.SqlServer.UI
namespace Devart.SytaTor.TestSupport.SqlServer.UI
{
	/// <summary>
	///Represents a box that shows that the connected server does not support tSQLt.
	///</summary>
	public class ConnectionErrorBox : UserControl
	{
		/// <summary>
		/// Backing field for DestinationControl, and the control whose events are currently
		/// handled.
		/// </summary>
		private DestinationControl destinationControl;

		private IContainer components;

		private FlowLayoutPanel errorPanel;

		private PictureBox pbError;

		private DevExpress.XtraEditors.LabelControl lbError;

		/// <summary>
		///Initializes a new instance of the ConnectionErrorBox class.
		///</summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ConnectionErrorBox()
		{
			InitializeComponent();
			// This runs after InitializeComponent, so the resource text replaces the label text
			// set at design time.
			ApplyResources();

			// The icon comes from the system error icon at run time rather than from the designer.
			pbError.Image = SystemIcons.Error.ToBitmap();
		}

		/// <summary>
		///Gets or sets a value indicating whether the tSQLt framework is supported by the server.
		///</summary>
		public System.Boolean IsSupported
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// IsSupported is the inverse of Visible, so the box is shown exactly when the
				// server is reported as unsupported.
				return !Visible;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				Visible = !value;
			}
		}

		/// <summary>
		///Gets or sets a destination control whose connection is validated.
		///</summary>
		public Devart.SytaTor.Controls.DestinationControl DestinationControl
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return destinationControl;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				// The handler is removed from the old control before the swap, so the old control
				// stops driving the box and the handler is never attached twice. A null value
				// detaches the box.
				if (destinationControl != null)
					destinationControl.PropertyChanged -= OnDestinationPropertyChanged;

				destinationControl = value;

				if (destinationControl != null)
					destinationControl.PropertyChanged += OnDestinationPropertyChanged;

			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnDestinationPropertyChanged(System.Object sender, Devart.Shell.PropertyChangedEventArgs<Devart.SytaTor.DestinationProperty> e)
		{
			// Only changes to the data connection matter, and other destination properties are
			// ignored.
			if (e.PropertyId != DestinationProperty.DataConnection)
				return;

			// A null connection leaves nothing to validate, so the box is hidden.
			var connection = (IDataConnection)destinationControl.GetProperty(e.PropertyId);
			// When a connection is present, visibility follows the SupportResources check on its
			// connection support.
			IsSupported = connection == null || SupportFiles.SupportResources.IsSupportedServer(connection.ConnectionSupport);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void Dispose(System.Boolean disposing)
		{
			// disposing is true only for an explicit Dispose, not during finalization, so managed
			// components are released only then.
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// The layout puts a flow panel that fills the control, holding the error icon and then the
		/// label. Layout is suspended until every property is set.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			lbError = new DevExpress.XtraEditors.LabelControl();
			pbError = new PictureBox();
			errorPanel = new FlowLayoutPanel();
			((ISupportInitialize)(pbError)).BeginInit();
			errorPanel.SuspendLayout();
			SuspendLayout();
			// 
			// lbError
			// 
			lbError.Location = new Point(50, 20);
			lbError.Margin = new Padding(8, 12, 8, 8);
			lbError.Name = "lbError";
			lbError.Size = new Size(298, 13);
			lbError.TabIndex = 1;
			lbError.Text = "tSQLt framework supports only SqlServer 2005 SP2 or higher.";
			// 
			// pbError
			// 
			pbError.Location = new Point(5, 11);
			pbError.Name = "pbError";
			pbError.Size = new Size(34, 34);
			pbError.TabIndex = 0;
			pbError.TabStop = false;
			// 
			// errorPanel
			// 
			errorPanel.AutoSize = true;
			errorPanel.Controls.Add(pbError);
			errorPanel.Controls.Add(lbError);
			errorPanel.Dock = DockStyle.Fill;
			errorPanel.Location = new Point(0, 0);
			errorPanel.Name = "errorPanel";
			errorPanel.Padding = new Padding(2, 8, 2, 2);
			errorPanel.Size = new Size(373, 78);
			errorPanel.TabIndex = 0;
			// 
			// ConnectionErrorBox
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(errorPanel);
			Name = "ConnectionErrorBox";
			Size = new Size(373, 78);
			((ISupportInitialize)(pbError)).EndInit();
			errorPanel.ResumeLayout(false);
			errorPanel.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ApplyResources()
		{
			// This overwrites the text set at design time with the localized resource string.
			lbError.Text = Devart.SytaTor.SqlServer.TestSupportRes.ConnectionErrorBox_lbError_Text;
		}
	}
}
#endregion
