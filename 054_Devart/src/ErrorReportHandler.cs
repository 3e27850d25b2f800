using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.Utils;
using Devart.SytaTor.Vs;
using Devart.Shell;
using Devart.Shell.ErrorReport;
using EnvDTE;
using EnvDTE80;

/// <summary>
/// Adds IDE, connection, add-in and extension sections to error reports.
/// </summary>
internal sealed class ErrorReportHandler : ErrorHandlerBase
{
	internal ErrorReportHandler(IShell shell)
		: base(shell) {
	}

	public override void AddErrorReportText(ErrorReportInfoType contentType, StringBuilder text, object sender, Exception ex, IProductInfo productInfo, int exceptionPlace) {
		switch (contentType) {
			case ErrorReportInfoType.EnvironmentInfo:
				AddIDEInfo(text);
				break;
			case ErrorReportInfoType.AdditionalInfo:
				AddConnectionInfo(text);
				AddAddInsInfo(text);
				AddExtensionsInfo(text);
				break;
		}
	}

	public override IProductInfo GetProductInfo(object sender, Exception ex) {
		return shell.ProductInfo;
	}

	/// <summary>
	/// InvalidOperationException is reported as a plain message and not as a full error report.
	/// </summary>
	public override bool IsMessageException(object sender, Exception ex) {
		return ex is InvalidOperationException || base.IsMessageException(sender, ex);
	}

	private void AddIDEInfo(StringBuilder text) {
		DTE dte = (DTE)ServiceManager.Globals[ToolConstants.EnvDteObjectKey];
		text.AppendLine()
			.AppendFormat("{0}IDE Information{1}{2}", DelimiterTop.TrimStart(new char[0]), DelimiterBottom, Environment.NewLine)
			.AppendFormat("Name: {0}{1}", dte.Name, Environment.NewLine)
			.AppendFormat("Path: {0}{1}", dte.FullName, Environment.NewLine)
			.AppendFormat("Product Version: {0}{1}", Application.ProductVersion, Environment.NewLine)
			.AppendFormat("DTE Version: {0}{1}", dte.Version, Environment.NewLine)
			.AppendFormat("Edition: {0}{1}", dte.Edition, Environment.NewLine)
			.AppendFormat("LocaleID: {0}{1}", dte.LocaleID, Environment.NewLine)
			.AppendFormat("Mode: {0}{1}", Enum.GetName(typeof(vsIDEMode), dte.Mode), Environment.NewLine)
			.AppendFormat("Registry Root: {0}", dte.RegistryRoot);
	}

	/// <summary>
	/// Pooling, Application Name and Password pairs are removed before a connection string goes
	/// into the report.
	/// </summary>
	string HideConnectionStringKeywords(string connectionString) {
		string[] keys = new string[] { "Pooling", "Application Name", "Password" };
		return DbConnectionString.RemoveKeyValuePairs(connectionString, keys);
	}

	private void AddDocumentInfo(StringBuilder sb, IDocument document) {
		sb.Append("Name: " + document.Name + Environment.NewLine);
		IConnectable connectable = document as IConnectable;
		bool isConnectableDocument = connectable != null;
		sb.Append("Is Connectable Document: " + isConnectableDocument.ToString() + Environment.NewLine);
		if (!isConnectableDocument)
			return;
		IDataConnectionSupport connectionSupport = connectable.ConnectionSupport;
		if (connectionSupport == null || string.IsNullOrEmpty(connectionSupport.ConnectionString)) {
			sb.Append("Document is not connected" + Environment.NewLine);
			return;
		}
		sb.Append("Connection String: " + HideConnectionStringKeywords(connectionSupport.ConnectionString) + Environment.NewLine);
		sb.Append("Connection is open: " + connectionSupport.IsOpen.ToString() + Environment.NewLine);
		sb.Append("Server Version: " + connectionSupport.ServerInformation.ServerVersion + Environment.NewLine);
	}

	/// <summary>
	/// The active document is written first under its own heading, then the rest, skipping it. A
	/// blank line separates entries; it is skipped only when the first one written follows nothing.
	/// </summary>
	private void AddConnectionInfo(StringBuilder text) {
		IDocumentService documentService = ServiceManager.TryGetService<IDocumentService>();
		if (documentService != null && documentService.Count > 0) {
			text.AppendFormat("{0}Connection Information{1}{2}", DelimiterTop, DelimiterBottom, Environment.NewLine);
			IDocument activeDocument = documentService.ActiveDocument;
			if (activeDocument != null) {
				text.AppendLine("Active Document:");
				AddDocumentInfo(text, activeDocument);
				if (documentService.Count > 1)
					text.AppendLine();
			}
			for (int i = 0; i < documentService.Count; i++) {
				IDocument document = documentService[i];
				if (document == activeDocument)
					continue;
				if (i > 0)
					text.AppendLine();
				AddDocumentInfo(text, document);
			}
		}
	}

	/// <summary>
	/// The section is skipped with at most one add-in, or when the count isn't implemented by the
	/// host.
	/// </summary>
	private void AddAddInsInfo(StringBuilder text) {
		DTE dte = (DTE)ServiceManager.Globals[ToolConstants.EnvDteObjectKey];
		try {
			if (dte.AddIns.Count <= 1)
				return;
		} catch (NotImplementedException) {
			return;
		}
		text.AppendFormat("{0}Registered AddIns{1}{2}", DelimiterTop, DelimiterBottom, Environment.NewLine);
		int counter = 0;
		foreach (AddIn addIn in dte.AddIns) {
			if (counter++ > 0)
				text.Append(Environment.NewLine);
			text.Append("Name: ").AppendLine(addIn.Name)
				.Append("Description: ").AppendLine(addIn.Description)
				.Append("Is Connected: ").Append(addIn.Connected).AppendLine()
				.Append("ProgId: ").AppendLine(addIn.ProgID);
			// The satellite DLL path may throw for some add-ins. Any failure there is swallowed so
			// the rest of the report still builds.
			try {
				text.Append("Satellite Dll Path: ").AppendLine(addIn.SatelliteDllPath);
			} catch {
			}
		}
	}

	private void AddExtensionsInfo(StringBuilder text) {
		// The extension reader depends on ServicesSupplier.Dte, so it is set from globals first
		// when it is unset.
		if (ServicesSupplier.Dte == null)
			ServicesSupplier.Dte = (DTE2)ServiceManager.Globals[ToolConstants.EnvDteObjectKey];
		InstalledExtensionReader extensionReader = new InstalledExtensionReader();
		IList<InstalledExtension> registeredExtensions = extensionReader.ReadInstalledExtensions();
		if (registeredExtensions.Count > 0) {
			text.AppendFormat("{0}Registered Extensions{1}{2}", DelimiterTop, DelimiterBottom, Environment.NewLine);

			for (int i = 0; i < registeredExtensions.Count; i++) {
				InstalledExtension extension = registeredExtensions[i];
				if (i > 0)
					text.AppendLine();
				// Extensions without metadata list only the install path and state.
				if (extension.GetMetadata() != null) {
					text.AppendLine("Name: " + extension.GetMetadata().GetName());
					text.AppendLine("Author: " + extension.GetMetadata().GetAuthor());
					text.AppendLine("Description: " + extension.GetMetadata().GetDescription());
					text.AppendLine("SystemComponent: " + extension.GetMetadata().GetSystemComponent().ToString());
				}
				text.AppendLine("InstallPath: " + extension.GetInstallPath());
				text.AppendLine("State: " + extension.GetState());
			}
		}
	}

}
