/*
 * Describes a tool window by id, control type, caption, image id and two flags, built either from
 * an export definition or from stored values. DetectToolWindows builds one per tool window control
 * export returned by the MEF service, and the stored-values constructor takes the same fields in
 * the order they are written to the cache.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Devart.Shell.Studio.Services.Windows
{
    [System.Diagnostics.DebuggerDisplay("{Caption} (V:{RestoreVisibility} P:{Pinned})")]
    public class ToolWindowInfo
    {
        private readonly Guid id;
        private readonly string controlType;
        private readonly string caption;
        private readonly int imageId;
        private readonly bool restoreVisibility;
        private readonly bool pinned;

        /// <summary>
        /// Id must be a Guid string, and the caption is resolved from the Resource and Name
        /// properties. RestoreVisibility defaults to true and Pinned to false when the property is
        /// absent.
        /// </summary>
        public ToolWindowInfo(IExportDefinition exportDefinition)
        {
            id = new Guid(exportDefinition.GetProperty<string>("Id"));
            controlType = exportDefinition.Type;
            imageId = exportDefinition.GetProperty<int>("ImageId");
            string attribute1 = exportDefinition.GetProperty<string>("Resource");
            string attribute2 = exportDefinition.GetProperty<string>("Name");
            caption = StringResourceAttribute.GetValue(attribute1, attribute2);
            bool restoreVisibility = true;
            if (exportDefinition.ContainsProperty("RestoreVisibility"))
                restoreVisibility = exportDefinition.GetProperty<bool>("RestoreVisibility");
            this.restoreVisibility = restoreVisibility;
            bool flag = false;
            if (exportDefinition.ContainsProperty("Pinned"))
                flag = exportDefinition.GetProperty<bool>("Pinned");
            pinned = flag;
        }

        public ToolWindowInfo(Guid id, string controlType, string caption, int imageid, bool restoreVisibility,
            bool pinned)
        {
            this.id = id;
            this.controlType = controlType;
            this.caption = caption;
            imageId = imageid;
            this.restoreVisibility = restoreVisibility;
            this.pinned = pinned;
        }

        public Guid Id => id;

        public string ControlType => controlType;

        public string Caption => caption;

        public int ImageId => imageId;

        public bool RestoreVisibility => restoreVisibility;

        public bool Pinned => pinned;

        /// <summary>
        /// Returns an empty list when no exports come back. T needs a public constructor taking the
        /// export definition, or Activator.CreateInstance throws.
        /// </summary>
        public static List<T> DetectToolWindows<T>() where T : ToolWindowInfo
        {
            var list = new List<T>();
            var exports = ServiceManager.GetService<IMefService>().GetExports<IToolWindowControl>();
            if (exports == null)
                return list;
            foreach (var exportDefinition in exports)
                list.Add((T) Activator.CreateInstance(typeof(T), exportDefinition));
            return list;
        }
    }
}
