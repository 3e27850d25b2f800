/*
 * Talks to the update web service for the shell's product. The constructor picks the base address
 * from the shell's setting or a built-in default. CheckUpdateAsync sends a GET whose query string
 * comes from the nested CheckUpdateUrl and parses the reply with CheckUpdateResult.FromJson.
 * DownloadAsync hands the download address, target path and token to a Q7Vz instance, whose
 * progress is re-raised as DownloadProgressChanged through the shell's synchronizing invoker.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Devart.Shell;
using Devart.Shell.Studio.CheckUpdate;
using Newtonsoft.Json;

namespace C8g0
{
	[SuppressMessage("ReSharper", "CheckNamespace")]
	internal class CheckUpdateServiceClient
	{
		private readonly string serviceUrl;

		public event EventHandler<B7V9> DownloadProgressChanged;

		public CheckUpdateServiceClient()
		{
			string url = ((Devart.Shell.ShellBase)Devart.Shell.ServiceManager.Shell).A8dq().U8d7("checkupdateservice");
			// A null or empty setting falls back to the built-in address, so serviceUrl is never
			// empty after construction.
			serviceUrl = string.IsNullOrEmpty(url) ? "https://secure-checkupdate.example/api/v1" : url;
		}

		public async Task<CheckUpdateResult> CheckUpdateAsync(Devart.Shell.IProductInfo product)
		{
			using (var client = new HttpClient())
			{
				// Each call creates and disposes its own HttpClient, so the five-minute timeout
				// applies only to this request.
				client.Timeout = new TimeSpan(0, 5, 0);
				using (var response = await client.GetAsync(new CheckUpdateUrl(serviceUrl, product).ToString()))
				{
					// An error status with a JSON body goes to FromJson; any other error body is
					// reported as the HTTP failure.
					string responseText = await response.Content.ReadAsStringAsync();
					if (!response.IsSuccessStatusCode && !responseText.TrimStart().StartsWith("{"))
						response.EnsureSuccessStatusCode();
					return CheckUpdateResult.FromJson(responseText);
				}
			}
		}

		public async Task DownloadAsync(string destinationFilePath, string downloadToken, CancellationToken cancellationToken)
		{
			// Q7Vz gets the fixed download address, not the check address; J7vT receives the
			// progress handler before J7vx is awaited with the caller's cancellation token.
			Q7Vz client = new Q7Vz(new DownloadUrl(serviceUrl).ToString(), destinationFilePath, downloadToken);
			client.J7vT(OnDownloadProgressChanged);

			await client.J7vx(cancellationToken);
		}

		private void OnDownloadProgressChanged(object sender, B7V9 e)
		{
			((ISynchronizeInvoke)Devart.Shell.ServiceManager.SyncInvoke).BeginInvoke(this.DownloadProgressChanged, new object[] {this, e});
		}

		private class CheckUpdateUrl
		{
			private readonly string baseUrl;

			private readonly string productName;

			private readonly string platform;

			private readonly string language;

			private readonly string customerId;

			public CheckUpdateUrl(string url, Devart.Shell.IProductInfo product)
			{
				baseUrl = url;

				productName = product.GetString(Devart.Shell.ProductInfoString.ProductCode);

				// On other builds platform stays null, and the query then has no platform
				// parameter.
				if (product.IsX86())
				{
					platform = "x86";
				}

				string lang = product.GetString(Devart.Shell.ProductInfoString.DisplayLanguage);
				language = GetLanguageCode(lang);

				var infoEx = product as Devart.Shell.ILicenseInfo;
				if (infoEx != null && infoEx.Owner != null)
				{
					customerId = infoEx.Owner.LicenseNumber;
				}
			}

			public string BaseUrl
			{
				get { return baseUrl; }
			}

			public string ProductName
			{
				get { return this.productName; }
			}

			public string Platform
			{
				get { return this.platform; }
			}

			public string Language
			{
				get { return this.language; }
			}

			public string CustomerId
			{
				get { return this.customerId; }
			}

			/// <summary>
			/// Parameters with empty values are left out: product code ABC on an x86 build with
			/// display language ru-RU gives the base plus
			/// /checkupdate?product=ABC&amp;platform=x86&amp;lang=ru, with &amp;cpid= added when a
			/// license number exists.
			/// </summary>
			public override string ToString()
			{
				var sb = new System.Text.StringBuilder(this.BaseUrl + "/checkupdate?");

				if (!string.IsNullOrEmpty(this.ProductName))
					sb.Append("product=" + this.ProductName);
				if (!string.IsNullOrEmpty(this.Platform))
					sb.Append("&platform=" + this.Platform);
				if (!string.IsNullOrEmpty(this.Language))
					sb.Append("&lang=" + this.Language);
				if (!string.IsNullOrEmpty(this.CustomerId))
					sb.Append("&cpid=" + this.CustomerId);

				return sb.ToString();
			}

			/// <summary>
			/// Only ru-RU maps to a code; any other culture returns empty, which drops the lang
			/// parameter.
			/// </summary>
			private string GetLanguageCode(string cultureName)
			{
				if (cultureName == "ru-RU")
					return "ru";

				return string.Empty;
			}
		}

		private class DownloadUrl
		{
			public DownloadUrl(string url)
			{
				BaseUrl = url;
			}

			public string BaseUrl { get; private set; }

			public override string ToString()
			{
				return this.BaseUrl + "/checkupdate/download";
			}
		}
	}
}
