/*
 * Extends the shell's error-handler base with IDE details, connection info, registered add-ins and
 * installed extensions for error reports, and also widens which exceptions count as message
 * exceptions. The constructor takes the automation object from the shell's init parameters, and
 * every IDE-related section reads from it later. AddErrorReportText chooses sections by report
 * type: Environment writes the IDE block, while AddIns writes connections, then the add-in tree
 * (walked recursively), then the extensions listed by ExtensionFinder.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.ErrorReport;

using Devart.Shell.Utils;
using EnvDTE;
using System.Collections;
using System.Data.Common;
using Devart.SytaTor;
using Devart.SytaTor.SqlServer.Addin.Shell;
using EnvDTE80;
using ExtensionDiscovery;

namespace ErrorReporting {
	internal class ErrorReportHandler : ErrorHandlerBase {
		private DTE2 dte;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ErrorReportHandler(AddInShell shell)
			: base(shell) {
			// The cast throws InvalidCastException unless the shell was started with
			// AddInInitParameters, so this handler only suits add-in shells.
			dte = ((AddInInitParameters)shell.InitParameters).DTE;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddIdeInfo(StringBuilder target) {
			// Leading white-space is trimmed from DelimiterTop for this heading only; the other
			// headings use the delimiter as it is.
			target.AppendFormat("{0}IDE Information{1}{2}", DelimiterTop.TrimStart(), DelimiterBottom, Environment.NewLine);
			target.AppendFormat("Name: {0}{1}", dte.Name, Environment.NewLine);
			target.AppendFormat("Path: {0}{1}", dte.FullName, Environment.NewLine);
			target.AppendFormat("Product Version: {0}{1}", System.Windows.Forms.Application.ProductVersion, Environment.NewLine);
			target.AppendFormat("DTE Version: {0}{1}", dte.Version, Environment.NewLine);
			target.AppendFormat("Edition: {0}{1}", dte.Edition, Environment.NewLine);
			target.AppendFormat("LocaleID: {0}{1}", dte.LocaleID, Environment.NewLine);
			// The mode is written as its enum member name. An undefined value makes GetName return
			// null, which formats as empty text.
			target.AppendFormat("Mode: {0}{1}", System.Enum.GetName(typeof(vsIDEMode), dte.Mode), Environment.NewLine);
			// This line has no line break in its format, so the two Appends below end it and leave
			// a blank line before the next section.
			target.AppendFormat("Registry Root: {0}", dte.RegistryRoot);
			target.Append(Environment.NewLine);
			target.Append(Environment.NewLine);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddRegisteredAddins(StringBuilder builder) {
			builder.AppendFormat("{0}Registered AddIns{1}{2}", DelimiterTop, DelimiterBottom, Environment.NewLine);
			AddAddIns(builder, dte.AddIns);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddAddIns(StringBuilder builder, AddIns addIns) {
			int count = 0;
			foreach (EnvDTE.AddIn addIn in addIns) {
				// The post-increment puts a blank line between entries but not before the first
				// one; for example, three add-ins get two separators. Each recursive call starts
				// its own count.
				if (count++ > 0) {
					builder.Append(Environment.NewLine);
				}
				// If a property read throws, the fields already appended stay, the rest of that
				// entry is skipped, and the loop moves on to the next add-in.
				try {
					builder.AppendFormat("Name: {0}\r\n", addIn.Name);
					builder.AppendFormat("Description: {0}\r\n", addIn.Description);
					builder.AppendFormat("Is Connected: {0}\r\n", addIn.Connected);
					builder.AppendFormat("ProgId: {0}\r\n", addIn.ProgID);
					builder.AppendFormat("Satellite Dll Path: {0}\r\n", addIn.SatelliteDllPath);
				}
				catch {
				}
				// When an add-in's Object is itself an AddIns collection, its members are appended
				// after a blank line in the same format, with no indentation.
				AddIns childAddins = addIn.Object as AddIns;
				if (childAddins != null) {
					builder.Append(Environment.NewLine);
					AddAddIns(builder, childAddins);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddRegisteredExtensions(StringBuilder builder) {
			ExtensionFinder finder = new ExtensionFinder();
			global::System.Collections.Generic.IList<global::Extensions.ExtensionInfo>
			extensions = finder.GetExtensions();
			// ExtensionFinder returns an empty list when it finds nothing or fails, and in that
			// case no heading is written at all.
			if (extensions.Count > 0) {
				builder.AppendFormat("{0}Registered Extensions{1}{2}", DelimiterTop, DelimiterBottom, Environment.NewLine);
				for (int i = 0; i < extensions.Count; i++) {
					global::Extensions.ExtensionInfo extensionInfo = extensions[i];
					if (i > 0) {
						builder.AppendLine();
					}
					// Without a header, an entry shows only its install path and state.
					if (extensionInfo.Header != null) {
						builder.AppendLine("Name: " + extensionInfo.Header.Name);
						builder.AppendLine("Author: " + extensionInfo.Header.Author);
						builder.AppendLine("Description: " + extensionInfo.Header.Description);
						builder.AppendLine("SystemComponent: " + extensionInfo.Header.SystemComponent);
					}
					builder.AppendLine("InstallPath: " + extensionInfo.InstallPath);
					builder.AppendLine("State: " + extensionInfo.State);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void AddErrorReportText(ErrorReportInfoType reportInfoType, StringBuilder builder, object
		sender, Exception exception, IProductInfo productInfo, int groupIndex) {
			// Report types other than Environment and AddIns add nothing.
			if (reportInfoType == ErrorReportInfoType.Environment) {
				AddIdeInfo(builder);

			}
			else
				if (reportInfoType == ErrorReportInfoType.AddIns) {
					// Output order is fixed: connections first, then add-ins, then extensions.
					SytaTorUtils.GenerateConnectionsInfo(builder);
					AddRegisteredAddins(builder);
					AddRegisteredExtensions(builder);
				}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override IProductInfo GetProductInfo(object sender, Exception exception) {
			return shell.ProductInfo;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool IsMessageException(object sender, Exception exception) {
			// Any ADO.NET provider failure (DbException) counts as a message exception, in
			// addition to whatever the base class accepts.
			return exception is DbException || base.IsMessageException(sender, exception);
		}
	}
}
