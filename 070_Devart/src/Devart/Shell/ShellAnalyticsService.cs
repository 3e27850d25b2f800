/*
 * Wraps an AnalyticsService instance behind the shell's IAnalyticsService. The instance is created
 * on first use or on Load, and rebuilt when a Shell option change flips the enabled state. Enabled
 * needs the Shell AnalyticsEnabled option to be the boolean true and the Analytics feature to be
 * available. Startup data sources and event sources are found through MEF and created by type
 * name. Every creation, replacement and disposal of the instance happens under LockObject.
 */
using System;
using System.Linq;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.Analytics;
using System.Collections.Generic;

namespace Devart.Shell {
  internal sealed class ShellAnalyticsService : IAnalyticsService, IService {

    /// <summary>
    /// Adapts an IAnalyticsDataSource to the IAnalyticsStartupDataSource that TrackLaunch takes,
    /// passing GetData through unchanged.
    /// </summary>
    private class AnalyticsDataProvider : IAnalyticsStartupDataSource {
      private readonly IAnalyticsDataSource provider;

      public AnalyticsDataProvider(IAnalyticsDataSource provider) {
        this.provider = provider;
      }
      public object GetData() {
        return this.provider.GetData();
      }
    }

    AnalyticsService instance;
    private readonly IDisposable serviceEventHandler;

    readonly object LockObject = new object();
    bool isLoaded;
    readonly List<IAnalyticsEventSource> eventDataProviders = new List<IAnalyticsEventSource>();

    private bool Enabled => ServiceManager.Options?.GetOptionGroup("Shell")?.GetValue("AnalyticsEnabled") is true && ServiceManager.Features.IsAvailable("Analytics");

    public ShellAnalyticsService() {
      serviceEventHandler = ServiceManager.DoWhenServiceCreated<IOptionService>(OnOptionsServiceLoad, OnOptionsServiceUnload);
    }

    /// <summary>
    /// Creates the instance on first access if Load has not created one yet. The lock is reentrant,
    /// so InitAnalytics taking it again from inside is fine.
    /// </summary>
    AnalyticsService Analytics {
      get {
        lock (LockObject) {
          if (instance == null) {
            InitAnalytics();
          }
          return instance;
        } 
      }
    }

    #region IService.Load

    /// <summary>
    /// Replaces any instance created lazily before Load, so the new one is initialised, and its
    /// launch tracked when enabled, with the current options. Event sources are loaded only here.
    /// </summary>
    public void Load() {
      if (this.isLoaded) return;

      lock (LockObject) {
        isLoaded = true;
        instance?.Dispose();
        InitAnalytics();
        LoadAnalyticsProviders();
      }
    }

    #endregion

    #region IService.Unload

    /// <summary>
    /// Event sources are disposed before the close event is sent, and the options-service
    /// subscription is released last.
    /// </summary>
    public void Unload() {
      this.eventDataProviders.ForEach(f => ((IDisposable)f).Dispose());
      eventDataProviders.Clear();
      instance.TrackClose();
      serviceEventHandler?.Dispose();
    }

    #endregion

    #region IAnalyticsService implementation

    public void Track(string eventName, object data = null) {
      this.Analytics.Track(eventName, data);
    }

    public void Track(Exception exception, object data = null) {
      Analytics.Track(exception, data);
    }

    public void TrackFeature(string featureName) {
      this.Analytics.TrackFeature(featureName);
    }

    public void Flush() {
      this.Analytics.Flush();
    }

    #endregion IAnalyticsService implementation

    #region Service members

    private void LoadAnalyticsProviders() {
      eventDataProviders.AddRange(LoadProviders<IAnalyticsEventSource>());
    }

    /// <summary>
    /// Each call builds a fresh AnalyticsService. When analytics is enabled, it also creates every
    /// startup data source again and records a launch, so each rebuild that ends enabled reports
    /// another launch.
    /// </summary>
    private void InitAnalytics() {
      lock (LockObject) {
        instance = new AnalyticsService();
        instance.Load(this.Enabled, ServiceManager.Shell.GetConfigurationSetting("segmentWriteKey"));

        if (this.Enabled) {
          instance.TrackLaunch(LoadProviders<IAnalyticsDataSource>().Select(m => new AnalyticsDataProvider(m)));
        }                
      }
    }

    /// <summary>
    /// Export types that fail to resolve or to construct, for example with no parameterless
    /// constructor or a throwing constructor, are logged and skipped. Without IMefService the list
    /// is empty.
    /// </summary>
    IEnumerable<T> LoadProviders<T>() {
      List<T> list = new List<T>();
      var mef = ServiceManager.GetService<IMefService>();
      if (mef != null) {
        foreach (var exportDefinition in mef.GetExports<T>() ?? Enumerable.Empty<IExportDefinition>()) {
          Type providerType = Type.GetType(exportDefinition.Type);
          try {
            list.Add((T)Activator.CreateInstance(providerType));
          } catch (System.Exception ex) {
            Tracer.WriteException(ex);
          }
        }
      }
      return list;
    }

    void OnOptionsChanged(object o, OptionsChangedEventArgs e) {
      if (e.OptionGroupId != "Shell") {
        return;
      }

      bool enabled = Enabled;
      // Disabled is tracked before the rebuild, while the old instance still sends, and Enabled is
      // tracked after it, on the new instance that sends.
      if (instance.AnalyticEnabled != enabled) {
        if (!enabled) {
          this.TrackFeature("Analytics.Disabled");
        }
        lock (LockObject) {
          instance?.Dispose();
          InitAnalytics();
        }

        if (enabled) {
          this.TrackFeature("Analytics.Enabled");
        }
      }
    }

    void OnOptionsServiceLoad(IOptionService s) {
      // OnOptionsChanged is always subscribed, so option changes rebuild the service.
      if (string.Equals(ServiceManager.Shell.GetConfigurationSetting("forceAnalytics"), "TRUE", StringComparison.OrdinalIgnoreCase)) {
        s.GetOptionGroup("Shell").SetValue("AnalyticsEnabled", true);
      }
      s.OptionsChanged += OnOptionsChanged;
    }

    void OnOptionsServiceUnload(IOptionService s) {
      s.OptionsChanged -= OnOptionsChanged;
    }

    #endregion
  }
}
