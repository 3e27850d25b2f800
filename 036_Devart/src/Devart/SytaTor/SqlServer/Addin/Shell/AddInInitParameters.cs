/*
 * Builds the startup parameters for the add-in shell hosted in SQL Server Management Studio or
 * Visual Studio. The product's manufacturer and caption become the registry root and config
 * folder. The host automation object supplies the IDE kind, version and whether data tools are
 * installed. The constructor stores the DTE before calling InitializeIde and
 * CheckDataToolsInstalled, because both read DTE.RegistryRoot. MSSMSVersion is recomputed on every
 * read.
 */
namespace Devart.SytaTor.SqlServer.Addin.Shell
{
	using System;
	using System.Globalization;
	using System.IO;
	using EnvDTE;
	using EnvDTE80;
	using Devart.Shell;
	using Microsoft.Win32;

	public class AddInInitParameters : ShellInitParameters
	{
		private AddInIde fieldAddInIde;
		public DTE2 DTE;
		public AddIn AddInInstance;

		public AddInInitParameters(IProductInfo productInfo, DTE2 dte, AddIn addIn)
			: base()
		{
			this.IdeType = IdeType.MicrosoftSqlServerManagementStudio;
			this.ApplicationName = productInfo.GetString(ProductInfoString.Name);
			string manufacturer = productInfo.GetString(ProductInfoString.Manufacturer);
			string dbExplorerCaption = productInfo.GetString(ProductInfoString.DBExplorerCaption);
			// With manufacturer "M" and caption "C" this yields "Software\M\C\" with a trailing
			// backslash, while ConfigFolderName becomes "M\C".
			this.RegistryRoot = string.Format(CultureInfo.CurrentCulture, @"Software\{0}\{1}\", manufacturer, dbExplorerCaption);
			this.ProductInfo = productInfo;
			this.ConfigFolderName = Path.Combine(manufacturer, dbExplorerCaption);

			// IDE specific
			this.IdeEdition = dte.Edition;
			this.DTE = dte;
			this.AddInInstance = addIn;

			InitializeIde();
			CheckDataToolsInstalled();
		}

		/// <summary>
		/// Returns IDE type: Visual Studio or SQL Server Management Studio.
		/// </summary>
		public AddInIde AddInIde
		{
			get
			{
				return this.fieldAddInIde;
			}
		}

		public MSSMSVersion MSSMSVersion
		{
			get
			{
				string dteVersion = this.DTE.Version;
				// The first four characters of DTE.Version are parsed as a number; a shorter
				// string or a non-numeric prefix such as "10.0" gives None.
				if (dteVersion.Length >= 4)
				{
					string yearVersion = dteVersion.Substring(0, 4);
					int version;
					if (Int32.TryParse(yearVersion, out version))
					{
						// Thresholds run from highest down, so a prefix from 2011 to 2013 maps to
						// MSSMS2012; only a numeric prefix below 2007 reaches the registry check.
						if (version >= 2014)
							return MSSMSVersion.MSSMS2014;
						else if (version >= 2011)
							return MSSMSVersion.MSSMS2012;
						else if (version >= 2009)
							return MSSMSVersion.MSSMS2008R2;
						else if (version >= 2007)
							return MSSMSVersion.MSSMS2008;
						RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\90\Tools\Setup");

						try
						{
							if (key == null)
								return MSSMSVersion.None;

							object value = key.GetValue("SP");

							int version2 = 0;
							// A missing, non-numeric or below-2 SP value gives 2005, and 2 or more
							// gives 2005SP2; the finally block closes the key on every return.
							if (value == null || !Int32.TryParse(value.ToString(), out version2) || version2 < 2)
								return MSSMSVersion.MSSMS2005;
							else
							{
								return MSSMSVersion.MSSMS2005SP2;
							}
						}
						finally
						{
							if (key != null)
								key.Close();
						}
					}
				}

				return MSSMSVersion.None;
			}
		}

		public bool DataToolsInstalled
		{
			get;
			private set;
		}

		private void InitializeIde()
		{
			// calculate IDE type
			int divisor = 1;
			// The third backslash-separated segment names the host and the fourth holds its
			// version; an unrecognized host throws and aborts construction.
			string[] key = this.DTE.RegistryRoot.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
			string ide = key.Length >= 3 ? key[2] : null;
			if (ide == @"Microsoft SQL Server")
			{
				this.fieldAddInIde = AddInIde.ManagementStudio;
				// Under this root the version is scaled by ten, so "100" gives Version(10, 0),
				// while "11.0" elsewhere gives Version(11, 0); a non-numeric part gives Version(0,
				// 0).
				divisor = 10;
			}
			else if (ide == "SQL Server Management Studio")
				this.fieldAddInIde = AddInIde.ManagementStudio;
			else if (ide == "VisualStudio")
				this.fieldAddInIde = AddInIde.VisualStudio;
			else
				throw new InvalidOperationException();

			// calculate IDE version
			int i;
			if (Int32.TryParse(key[3].Split(new char[] { '.' })[0], out i))
				this.IdeVersion = new Version(i / divisor, 0);
			else
				this.IdeVersion = new Version(0, 0);
		}

		private void CheckDataToolsInstalled()
		{
			RegistryKey productKey = null;
			try
			{
				// If InstalledProducts is absent, productKey is null and the next call throws; the
				// empty catch swallows this, leaving DataToolsInstalled false.
				productKey = (RegistryKey)Registry.LocalMachine.OpenSubKey(this.DTE.RegistryRoot + @"\InstalledProducts", false);
				string[] keys = productKey.GetSubKeyNames();
				if (keys != null)
				{
					foreach (string name in keys)
						if (string.Compare(name, "Microsoft SQL Server Data Tools", StringComparison.Ordinal) == 0)
						{
							this.DataToolsInstalled = true;
							break;
						}
				}
			}
			catch
			{
			}
			finally
			{
				if (productKey != null)
					productKey.Close();
			}
		}
	}
}
