using System;
using System.IO;
using Microsoft.Win32;
using Devart.SSIS.Common;
using System.Reflection;

namespace Devart.Licensing {
	/// <summary>
	/// Snapshot of license state built by Load. All fields are fixed at construction except the
	/// expiration date.
	/// </summary>
	internal class LicenseChecker {
		#region Members

		private string _productName;

		private ProductState _state;

		private int _daysLeft;

		private int _daysDiff;

		private string _company;

		private string _name;

		private int _daysInTrial;

		private DateTime? _expirationDate;

		#endregion

		#region Properties

		internal string GetProductName() {
			return _productName;
		}

		private void SetProductName(string value) {
			_productName = value;
		}

		internal ProductState GetState() {
			return _state;
		}

		/// <summary>
		/// NotInstalled, Trial and Activated count as active.
		/// </summary>
		internal bool IsInactive() {
			return GetState() == ProductState.Expired || GetState() == ProductState.TrialExpired || GetState() == ProductState.Incompatible;
		}

		internal int GetDaysRemaining() {
			return _daysLeft;
		}

		private void SetDaysRemaining(int value) {
			_daysLeft = value;
		}

		internal int GetTrialDays() {
			return _daysDiff;
		}

		private void SetTrialDays(int value) {
			_daysDiff = value;
		}

		public string GetCompanyName() {
			return _company;
		}

		private void SetCompanyName(string value) {
			_company = value;
		}

		public string GetUserName() {
			return _name;
		}

		private void SetUserName(string value) {
			_name = value;
		}

		public int GetLicenseType() {
			return _daysInTrial;
		}

		private void SetLicenseType(int value) {
			_daysInTrial = value;
		}

		public DateTime? GetExpirationDate() {
			return _expirationDate;
		}

		public void SetExpirationDate(DateTime? value) {
			_expirationDate = value;
		}
		#endregion

		#region Constructors
		protected LicenseChecker(string productName, ProductState state, int daysLeft, int daysDiff, string company, string name, int daysInTrial, DateTime? expirationDate) {
			SetProductName(productName);

			this.SetState(state);

			SetDaysRemaining(daysLeft);

			SetTrialDays(daysDiff);

			this.SetCompanyName(company);

			this.SetUserName(name);

			SetLicenseType(daysInTrial);
			this.SetExpirationDate(expirationDate);
		}
		#endregion

		#region	 Methods

		public string GetStatusMessage() {
			switch (GetState()) {
				case ProductState.Activated:
					return string.Format("Subscription ends in {0} days", GetDaysRemaining());
				case ProductState.Expired:
				case ProductState.Incompatible:
					// Value is read without a check. Load sets the expiration date in exactly the
					// cases that produce Expired or Incompatible.
					return string.Format("Expired. Your key is valid for the product versions released before {0}.", GetExpirationDate().Value.Date.ToShortDateString());
				case ProductState.Trial:
					return String.Format("Trial ends in {0} days", GetDaysRemaining());
				case ProductState.TrialExpired:
					return "Trial expired";
				default:
					return string.Empty;
			}
		}

		private static string productId = "SSIS";
		private static string desktopProductId = "SSISDatabase";
		private static string cloudProductId = "SSISCloud";


		/// <summary>
		/// Up to three signed license files are tried: one for the component, one shared, and one
		/// per product kind. The trial key file is read only when none of them is usable.
		/// </summary>
		internal static LicenseChecker Load(ComponentBase provider) {
			ProductState state = ProductState.NotInstalled;
			string provName = provider.GetComponentClassName();

			int daysLeft = 0;
			int daysDiff = 0;
			string company = string.Empty;
			string name = string.Empty;
			int days = 0;
			DateTime? expirationDate = null; 
			string licDir = GetLicenseFolder();

			string keyFile = Path.Combine(licDir, string.Format("{0}.lic", provider.GetComponentClassName()));
			License keyInfo = null;
			// Any failure to read or verify leaves this candidate null instead of failing the
			// whole check.
			try {
				if (File.Exists(keyFile))
					keyInfo = License.LoadFromFile(keyFile, System.Reflection.Assembly.GetExecutingAssembly());
				if (keyInfo != null && !keyInfo.VerifySignature(provider.GetComponentClassName()))
					keyInfo = null;
			} catch {}

			keyFile = Path.Combine(licDir, string.Format("{0}.lic", productId));
			License sharedKeyInfo = null;
			try {
				if (File.Exists(keyFile))
					sharedKeyInfo = License.LoadFromFile(keyFile, System.Reflection.Assembly.GetExecutingAssembly());
				if (sharedKeyInfo != null && !sharedKeyInfo.VerifySignature(productId))
					sharedKeyInfo = null;
			} catch {}

			// The third file depends on the component: the cloud id is used when preview is
			// supported, otherwise the database id when transactions are used.
			keyFile = Path.Combine(licDir, string.Format("{0}.lic", provider.SupportsPreview() ? cloudProductId : (provider.UsesTransactions() ? desktopProductId : "")));
			string productIdName = provider.SupportsPreview() ? cloudProductId : (provider.UsesTransactions() ? desktopProductId : "");
			License sharedProductKeyInfo = null;
			try {
				if (File.Exists(keyFile))
					sharedProductKeyInfo = License.LoadFromFile(keyFile, System.Reflection.Assembly.GetExecutingAssembly());
				if (sharedProductKeyInfo != null && !sharedProductKeyInfo.VerifySignature(productIdName))
					sharedProductKeyInfo = null;
			} catch {}

			if (keyInfo != null || sharedKeyInfo != null || sharedProductKeyInfo != null) {
				// -1 marks a missing license and 0 an expired one, so a present license always
				// beats a missing one.
				int ds = keyInfo != null ? (keyInfo.GetDaysRemaining() <= 0 ? 0 : keyInfo.GetDaysRemaining()) : -1;
				int ds2 = sharedKeyInfo != null ? (sharedKeyInfo.GetDaysRemaining() <= 0 ? 0 : sharedKeyInfo.GetDaysRemaining()) : -1;
				int ds3 = sharedProductKeyInfo != null ? (sharedProductKeyInfo.GetDaysRemaining() <= 0 ? 0 : sharedProductKeyInfo.GetDaysRemaining()) : -1;
				License licInfo;
				// Ties keep the earlier candidate: the component file wins over the shared one,
				// and the product file replaces them only when it has strictly more days. Example:
				// scores 0, -1 and 12 select the product file with 12 days.
				if (ds >= ds2) {
					daysLeft = ds;
					licInfo = keyInfo;
				} else {
					daysLeft = ds2;
					licInfo = sharedKeyInfo;
				}
				if (daysLeft < ds3) {
					daysLeft = ds3;
					licInfo = sharedProductKeyInfo;
				}
				// licInfo is non-null here because the maximum is at least 0, and only present
				// licenses score 0 or more.
				if (daysLeft == 0) {
					expirationDate = licInfo.GetExpiryDate();
					state = licInfo.IsValid() ? ProductState.Expired : ProductState.Incompatible;
				}
				else
					state = ProductState.Activated;
				company = licInfo.GetProductName();
				name = licInfo.GetCustomerName();
				days = licInfo.GetRevision();
			}
			else {
				// The Guid constructor throws on a malformed category string, and this call is
				// outside any try.
				Guid productuid = new Guid(provider.GetComponentCategory());
				int trialPeriod = 1000;
				daysDiff = 30;
				// A trial file that exists but fails any check leaves the state at TrialExpired
				// with 30 trial days.
				state = ProductState.TrialExpired;
				keyFile = Path.Combine(licDir, string.Format("{0}30.key", provider.GetComponentClassName()));
				company = "CompanyName";
				name = "UserName";
				LicensePayload lk;
				if (File.Exists(keyFile)) {
					lk = LicenseLoader.LoadFile(keyFile);
					// The file is accepted only if it is standard, matches this component's
					// category id, has version 1000 and holds a value under key 5.
					if ((lk != null) && lk.IsStandard() &&
						(lk.GetProductId() == productuid) &&
						(lk.GetVersion() == trialPeriod) && (lk.HasKey(5))) {
						DateTime d_now_utc = DefaultTrialDateTime();
						DateTime reg_date = lk.GetValue<DateTime>(4), exp_date = lk.GetValue<DateTime>(5);
						if (exp_date >= d_now_utc) {
							state = ProductState.Trial;
							// Counts whole days between dates. Registered on day 0 and expiring on
							// day 30 gives 30. An expiry later today gives daysLeft 0 while the
							// state is still Trial.
							daysDiff = (int)(exp_date.Date - reg_date.Date).TotalDays;
							daysLeft = Math.Max(0, (int)(exp_date.Date - d_now_utc.Date).TotalDays);
						}
					}
				} else {
					// No trial file at all means NotInstalled rather than expired.
					state = ProductState.NotInstalled;
					daysDiff = 0;
				}
			}
			return new LicenseChecker(provName, state, daysLeft, daysDiff, company, name, days, expirationDate);
		}

		public static string GetLicenseFolder() {
			// A 64-bit process reads the Wow6432Node branch, where the 32-bit registry view is
			// stored.
			string bitsString = IntPtr.Size == 8 ? "\\Wow6432Node" : string.Empty;
			string entryPath = string.Format(@"SOFTWARE{0}\{1}", bitsString, @"Devart\SSIS Data Flow Components");
			RegistryKey licenseKey = null;
			string licensePath = null;
			try {
				licenseKey = Registry.LocalMachine.OpenSubKey(entryPath, RegistryKeyPermissionCheck.ReadSubTree);
				if (licenseKey != null)
					licensePath = licenseKey.GetValue("LicenseFolder") as string;
			}
			catch { }
			finally { if (licenseKey != null) licenseKey.Close(); }
			// A missing key, a missing value or a read error all give an empty string.
			if (licensePath != null)
				return licensePath;
			return "";
		}

		/// <summary>
		/// Takes the current UTC time from the last-write time of a fresh temp file. It falls back
		/// to the system clock on I/O, access, argument or not-supported errors and rethrows
		/// anything else. The temp file is removed if it was created.
		/// </summary>
		private static DateTime DefaultTrialDateTime() {
			string tempFile = null;
			try {
				tempFile = Path.GetTempFileName();
				return File.GetLastWriteTimeUtc(tempFile);
			} catch (Exception e) {
				if (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
					return DateTime.UtcNow;
				throw;
			} finally {
				if (!String.IsNullOrEmpty(tempFile) && File.Exists(tempFile))
					File.Delete(tempFile);
			}
		}
		private void SetState(ProductState value) {
			_state = value;
		}
		#endregion
	}
}
