/*
 * Holds persisted diagram settings: grid display and size, grid snapping, shadows, and a
 * background color with its own on/off flag. Every field has Category "General", a key-style
 * Description string, PersistentAttribute, and a DefaultValue that matches its initializer.
 */
using Devart.Shell; using Devart.Shell.Common.OptionGroup;
namespace Devart.SytaTor
{
    using System.ComponentModel;
    using System.Drawing;

    internal sealed class DiagramOptionGroup : OptionGroup
    {
        [PersistentAttribute()]
        [Category("General")]
        [Description("DiagramOption_EnableGrid")]
        [DefaultValue(true)]
        public bool EnableGrid = true;

        [PersistentAttribute()]
        [Category("General")]
        [Description("DiagramOption_GridSize")]
        [DefaultValue(8)]
        public int GridSize = 8;

        /// <summary>
        /// The attribute default names the system color Window, the same color as
        /// SystemColors.Window in the initializer.
        /// </summary>
        [PersistentAttribute()]
        [Category("General")]
        [Description("DiagramOption_BackgroundColor")]
        [TypeConverter(typeof(ColorDataConvertor))]
        [DefaultValue("Window")]
        public Color BackgroundColor = SystemColors.Window;

        [PersistentAttribute()]
        [Category("General")]
        [Description("DiagramOption_EnableShadows")]
        [DefaultValue(true)]
        public bool EnableShadows = true;

        [PersistentAttribute()]
        [Category("General")]
        [Description("DiagramOption_EnableGridSnap")]
        [DefaultValue(true)]
        public bool EnableGridSnap = true;

        [PersistentAttribute()]
        [Category("General")]
        [Description("DiagramOption_EnableBackground")]
        [DefaultValue(true)]
        public bool EnableBackground = true;
    }
}
