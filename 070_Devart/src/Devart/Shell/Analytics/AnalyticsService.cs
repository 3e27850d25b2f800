/*
 * Sends usage events to Segment through a proxy that is either real or a no-op, chosen by the
 * Shell AnalyticsEnabled option and the Analytics feature. Load builds the proxy through Restart,
 * which identifies the user and tracks Application.Launch, then creates the MEF event sources.
 * Unload disposes those sources, tracks Application.Close and disposes the proxy. Changing the
 * Shell options swaps the proxy.
 */
using System;
using System.Collections.Generic;
using Devart.Shell.Analytics.Utils;
using System.Linq;

namespace Devart.Shell.Analytics
{
	internal sealed partial class AnalyticsService : IAnalyticsService, IService
	{
		private readonly string userId;
		/// <summary>
		/// A new GUID per instance that Restart leaves unchanged, so events on both sides of a
		/// proxy swap share one session.
		/// </summary>
		private readonly string sessionId;

		private ISegmentProxy segment;

		private bool loaded;
		private readonly object syncObject = new object();
		private readonly List<IAnalyticsEventSource> eventSources = new List<IAnalyticsEventSource>();

		public AnalyticsService()
		{
			userId = AnalyticsUtils.UserId;
			sessionId = Guid.NewGuid().ToString();
			// A forceAnalytics setting of true, in any letter case, turns the option on before
			// Enabled is read.
			if (ServiceManager.Shell.GetConfigurationSetting("forceAnalytics")?.ToUpperInvariant() == "TRUE")
			{
				if (ServiceManager.Options == null)
				{
					throw new InvalidProgramException("Something going wrong!");
				}

				ServiceManager.Options.GetOptionGroup("Shell").SetValue("AnalyticsEnabled", true);
			}
			if (ServiceManager.Options != null)
			{
				ServiceManager.Options.OptionsChanged += OnOptionsChanged;
			}
		}

		private bool Enabled
		{
			get
			{
				bool? enabled = (bool?)ServiceManager.Options?.GetOptionGroup("Shell")?.GetValue("AnalyticsEnabled");
				// A missing option store or option group yields false.
				return enabled == true && ServiceManager.Features.IsAvailable("Analytics");
			}
		}

		private ISegmentProxy Segment
		{
			get
			{
				if (segment == null)
				{
					Restart();
				}

				return segment;
			}
		}

		public void Load()
		{
			// Repeat calls return at once; the lock is reentrant, so the lock that Restart takes
			// inside it does not block.
			if (loaded)
			{
				return;
			}

			lock (syncObject)
			{
				loaded = true;
				Restart();
				StartEventSources();
			}
		}

		public void Unload()
		{
			// Sources are disposed first so their final events go out before Application.Close and
			// before the proxy is disposed.
			eventSources.ForEach(f => f.Dispose());

			Track("Application.Close");
			segment.Dispose();

			if (ServiceManager.Options != null)
			{
				ServiceManager.Options.OptionsChanged -= OnOptionsChanged;
			}
		}

		public void Track(string eventName, object properties = null)
		{
			DictionaryBuilder builder = new DictionaryBuilder();
			builder.Build(properties);
			Track(eventName, builder);
		}

		public void TrackFeature(string feature)
		{
			Track("Feature", new { name = feature });
		}

		public void Flush()
		{
			Segment.Flush();
		}


		private void Restart()
		{
			lock (syncObject)
			{
				// Assigned before the Track call below, so Segment finds it non-null and does not
				// recurse into Restart.
				segment = Enabled ? new SegmentRealProxy() : new SegmentFakeProxy();

				segment.Identify(GetWriteKey(), AnalyticsUtils.UserId, new Dictionary<string, object>());

				var builder = new DictionaryBuilder();
				var mef = ServiceManager.GetService<IMefService>();

				foreach (IAnalyticsStartupDataSource source in GetMefItems<IAnalyticsStartupDataSource>())
				{
					builder.Build(source.GetData());
				}

				Track("Application.Launch", builder);
			}
		}

		private string GetWriteKey()
		{
			// A non-empty segmentWriteKey setting overrides the built-in key.
			string key = ServiceManager.Shell.GetConfigurationSetting("segmentWriteKey");

			if (!string.IsNullOrEmpty(key))
			{
				return key;
			}

			return AnalyticsUtils.SegmentWriteKey;
		}

		private void Track(string eventName, DictionaryBuilder builder)
		{
			// Example: the properties new { name = x } become {name: x, sessionId: the GUID}; a
			// caller property also named sessionId makes ToDictionary throw.
			builder.Build(new { sessionId });

			Segment.Track(userId, eventName, builder.ToDictionary());
		}

		private void StartEventSources()
		{
			eventSources.AddRange(GetMefItems<IAnalyticsEventSource>());
		}

		private IEnumerable<T> GetMefItems<T>()
		{
			IEnumerable<IExportDefinition> definitions = ServiceManager.GetService<IMefService>().GetExports<T>()
				?? Enumerable.Empty<IExportDefinition>();

			foreach (IExportDefinition definition in definitions)
			{
				Type type = Type.GetType(definition.Type);
				yield return (T)Activator.CreateInstance(type);
			}
		}

		private void OnOptionsChanged(object sender, OptionsChangedEventArgs e)
		{
			if (e.OptionGroupId != "Shell")
				return;

			// Disabled is tracked before the swap, through the old real proxy, and Enabled after
			// it, through the new one.
			bool enabledPrev = segment is SegmentRealProxy;
			bool enabledNext = Enabled;

			if (enabledPrev != enabledNext)
			{
				if (!enabledNext)
				{
					TrackFeature("Analytics.Disabled");
				}

				lock (syncObject)
				{
					segment?.Dispose();
					Restart();
				}

				if (enabledNext)
				{
					TrackFeature("Analytics.Enabled");
				}
			}
		}
	}
}
