/*
 * Holds diagram page and print settings plus one flag, and relays changes in either settings
 * object through a single Changed event. Construction resets both objects to defaults, print first
 * and then page. Settings are saved to and loaded from the registry one named value at a time, or
 * to and from XML through a serializer cached per runtime type. XML loading builds a fresh
 * instance and copies it into this one with CopyTo, so existing Changed subscribers stay attached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Diagnostics.CodeAnalysis;

using Devart.Shell;
using Devart.Diagram;


namespace Devart.SytaTor.Diagramming {
    public class DiagrammingOptionsGroup : IOptionGroup, ICloneable {

        private const string xmlTagName = "DiagrammingOptionsGroup";
        /// <summary>
        /// Keyed by runtime type, so each subclass gets its own serializer built with its own
        /// SerializablePages list; a serializer is created once per type and reused.
        /// </summary>
        private static Dictionary<Type, XmlSerializer> serializers = new Dictionary<Type, XmlSerializer>();

        private PageOptions pageOptions;
        private PrintOptions printOptions;

        /// <summary>
        /// A public field, so XmlSerializer includes it and, because of the DefaultValue attribute,
        /// omits it when it is true; the registry Save and Load do not touch it.
        /// </summary>
        [DefaultValue(true)]
        [PersistentAttribute]
        public bool DiagramDescribe = true;

        public DiagrammingOptionsGroup() {
            SetDefaults();
        }

        /// <summary>
        /// Extra types handed to the XmlSerializer constructor; it is read only when a serializer
        /// is first built for a type, so overrides must be fixed per type.
        /// </summary>
        protected virtual Type[] SerializablePages {
            get {
                return new Type[] {
                    typeof(PageOptions),
                    typeof(PrintOptions),
                };
            }
        }

        public PageOptions PageOptions {
            get { return this.pageOptions; }
            set {
                // The old object is unsubscribed before being replaced so its later changes no
                // longer reach this group; Changed fires before the new object is subscribed.
                if (this.pageOptions != value) {
                    if (this.pageOptions != null) {
                        this.pageOptions.Changed -= new OptionsChangeEventHandler(this.DiagramOptionsChanged);
                    }
                    this.pageOptions = value;
                    this.OnChanged(new OptionsChangeEventArgs(DiagramOptionsGroup.Print));
                    if (this.pageOptions != null) {
                        this.pageOptions.Changed += new OptionsChangeEventHandler(this.DiagramOptionsChanged);
                    }
                }
            }
        }

        public PrintOptions PrintOptions {
            get { return this.printOptions; }
            set {
                if (this.printOptions != value) {
                    if (this.printOptions != null) {
                        this.printOptions.Changed -= new OptionsChangeEventHandler(this.DiagramOptionsChanged);
                    }
                    this.printOptions = value;
                    this.OnChanged(new OptionsChangeEventArgs(DiagramOptionsGroup.PrintPreview));
                    if (this.printOptions != null) {
                        this.printOptions.Changed += new OptionsChangeEventHandler(this.DiagramOptionsChanged);
                    }
                }
            }
        }

        public void ResetPageOptions() {
            this.PageOptions = new PageOptions();
            // The new object's header and footer margins are set to its top and bottom margin
            // heights, so a reset always starts with them equal.
            this.PageOptions.HeaderMargin = this.PageOptions.TopLeftMargins.Height;
            this.PageOptions.FooterMargin = this.PageOptions.BottomRightMargins.Height;
        }

        public void ResetPrintOptions() {
            this.PrintOptions = new PrintOptions();
        }

        internal event OptionsChangeEventHandler Changed;

        protected void OnChanged(OptionsChangeEventArgs eventArgs) {
            if (this.Changed != null) {
                this.Changed(this, eventArgs);
            }
        }

        /// <summary>
        /// Any property change is reported as a DiagramOptionsGroup.Options change; the property
        /// name in e is dropped.
        /// </summary>
        protected void DocumentOptionsChanged(Object sender, PropertyChangedEventArgs e) {
            this.OnChanged(new OptionsChangeEventArgs(DiagramOptionsGroup.Options));
        }

        /// <summary>
        /// Passes the settings object's event arguments on unchanged, with this group as the
        /// sender.
        /// </summary>
        protected void DiagramOptionsChanged(Object sender, OptionsChangeEventArgs eventArgs) {
            this.OnChanged(eventArgs);
        }

        private XmlSerializer GetSerializer() {
            Type type = this.GetType();
            XmlSerializer serializer = null;

            // TryGetValue leaves serializer null on a miss, which triggers building and caching
            // one.
            serializers.TryGetValue(type, out serializer);
            if (serializer == null) {
                serializer = new XmlSerializer(type, this.SerializablePages);
                serializers[type] = serializer;
            }
            return serializer;
        }

        #region IOptionGroup Members

        public virtual void SetDefaults() {
            this.ResetPrintOptions();
            this.ResetPageOptions();
        }

        /// <summary>
        /// Registry.GetValue takes the key's full path from key.Name; each current value is passed
        /// as the default, so a missing value name keeps the current setting.
        /// </summary>
        public virtual void Load(RegistryKey key) {
            // Save stores floats and bools as strings, so they are read back through ToString and
            // parsed.
            this.PageOptions.HorizontalOverlap = float.Parse(Registry.GetValue(key.Name, "HorizontalOverlap", PageOptions.HorizontalOverlap).ToString());
            this.PageOptions.VerticalOverlap = float.Parse(Registry.GetValue(key.Name, "VerticalOverlap", PageOptions.VerticalOverlap).ToString());
            this.PageOptions.HeaderText = (String)Registry.GetValue(key.Name, "HeaderText", PageOptions.HeaderText ?? "");
            this.PageOptions.FooterText = (String)Registry.GetValue(key.Name, "FooterText", PageOptions.FooterText ?? "");
            this.PageOptions.IsLandscape = bool.Parse(Registry.GetValue(key.Name, "IsLandscape", PageOptions.IsLandscape).ToString());

            // Paper size was saved as whole hundredths of an inch in an int, so it is cast
            // straight back; for example 850 by 1100 gives 8.5 by 11 inches.
            SizeD paperSize = SizeD.Empty;
            paperSize.Width = new Dimension((int)Registry.GetValue(key.Name, "PaperSizeWidth", (int)PageOptions.PaperSize.Width.ConvertToUnit(MeasurementUnits.HundredthOfInchUnit).Value), MeasurementUnits.HundredthOfInchUnit);
            paperSize.Height = new Dimension((int)Registry.GetValue(key.Name, "PaperSizeHeight", (int)PageOptions.PaperSize.Height.ConvertToUnit(MeasurementUnits.HundredthOfInchUnit).Value), MeasurementUnits.HundredthOfInchUnit);
            this.PageOptions.PaperSize = paperSize;

            // Margins were saved as doubles, which the registry holds as strings, hence
            // double.Parse; for example a stored "50" rebuilds a half-inch left margin.
            SizeD topLeftMargins = SizeD.Empty;
            topLeftMargins.Width = new Dimension(double.Parse(Registry.GetValue(key.Name, "LeftMargin", (int)PageOptions.TopLeftMargins.Width.ConvertToUnit(MeasurementUnits.HundredthOfInchUnit).Value).ToString()), MeasurementUnits.HundredthOfInchUnit);
            topLeftMargins.Height = new Dimension(double.Parse(Registry.GetValue(key.Name, "TopMargin", (int)PageOptions.TopLeftMargins.Height.ConvertToUnit(MeasurementUnits.HundredthOfInchUnit).Value).ToString()), MeasurementUnits.HundredthOfInchUnit);
            this.PageOptions.TopLeftMargins = topLeftMargins;

            SizeD bottomRightMargins = SizeD.Empty;
            bottomRightMargins.Width = new Dimension(double.Parse(Registry.GetValue(key.Name, "RightMargin", (int)PageOptions.BottomRightMargins.Width.ConvertToUnit(MeasurementUnits.HundredthOfInchUnit).Value).ToString()), MeasurementUnits.HundredthOfInchUnit);
            bottomRightMargins.Height = new Dimension(double.Parse(Registry.GetValue(key.Name, "BottomMargin", (int)PageOptions.BottomRightMargins.Height.ConvertToUnit(MeasurementUnits.HundredthOfInchUnit).Value).ToString()), MeasurementUnits.HundredthOfInchUnit);
            this.PageOptions.BottomRightMargins = bottomRightMargins;

            this.PrintOptions.FitToPages = bool.Parse(Registry.GetValue(key.Name, "FitToPages", PrintOptions.FitToPages).ToString());
            // Page counts were saved as ints and are unboxed directly.
            this.PrintOptions.PagesToFitAcross = (int)Registry.GetValue(key.Name, "PagesToFitAcross", PrintOptions.PagesToFitAcross);
            this.PrintOptions.PagesToFitDown = (int)Registry.GetValue(key.Name, "PagesToFitDown", PrintOptions.PagesToFitDown);
            this.PrintOptions.PrintGrid = bool.Parse(Registry.GetValue(key.Name, "PrintGrid", PrintOptions.PrintGrid).ToString());
            this.PrintOptions.CenterImage = bool.Parse(Registry.GetValue(key.Name, "CenterImage", PrintOptions.CenterImage).ToString());
            this.PrintOptions.PrintScale = float.Parse(Registry.GetValue(key.Name, "PrintScale", PrintOptions.PrintScale).ToString());
            // The mode was saved as its int value and is cast back to the enum.
            this.PrintOptions.PageMarkupMode = (PageMarkupMode)Registry.GetValue(key.Name, "PageMarkupMode", (int)PrintOptions.PageMarkupMode);
        }

        public virtual void Save(RegistryKey key) {
            Registry.SetValue(key.Name, "HorizontalOverlap", PageOptions.HorizontalOverlap);
            Registry.SetValue(key.Name, "VerticalOverlap", PageOptions.VerticalOverlap);
            Registry.SetValue(key.Name, "HeaderText", PageOptions.HeaderText ?? "");
            Registry.SetValue(key.Name, "FooterText", PageOptions.FooterText ?? "");
            Registry.SetValue(key.Name, "IsLandscape", PageOptions.IsLandscape);
            // Paper sizes are rounded to whole hundredths of an inch so they fit an int value;
            // margins below keep their fractional value.
            Registry.SetValue(key.Name, "PaperSizeWidth", (int)Math.Round(PageOptions.PaperSize.Width.ConvertToUnit(MeasurementUnits.HundredthOfInchUnit).Value));
            Registry.SetValue(key.Name, "PaperSizeHeight", (int)Math.Round(PageOptions.PaperSize.Height.ConvertToUnit(MeasurementUnits.HundredthOfInchUnit).Value));
            Registry.SetValue(key.Name, "LeftMargin", PageOptions.TopLeftMargins.Width.ConvertToUnit(MeasurementUnits.HundredthOfInchUnit).Value);
            Registry.SetValue(key.Name, "TopMargin", PageOptions.TopLeftMargins.Height.ConvertToUnit(MeasurementUnits.HundredthOfInchUnit).Value);
            Registry.SetValue(key.Name, "RightMargin", PageOptions.BottomRightMargins.Width.ConvertToUnit(MeasurementUnits.HundredthOfInchUnit).Value);
            Registry.SetValue(key.Name, "BottomMargin", PageOptions.BottomRightMargins.Height.ConvertToUnit(MeasurementUnits.HundredthOfInchUnit).Value);
            Registry.SetValue(key.Name, "FitToPages", PrintOptions.FitToPages);
            Registry.SetValue(key.Name, "PagesToFitAcross", PrintOptions.PagesToFitAcross);
            Registry.SetValue(key.Name, "PagesToFitDown", PrintOptions.PagesToFitDown);
            Registry.SetValue(key.Name, "PrintGrid", PrintOptions.PrintGrid);
            Registry.SetValue(key.Name, "CenterImage", PrintOptions.CenterImage);
            Registry.SetValue(key.Name, "PrintScale", PrintOptions.PrintScale);
            Registry.SetValue(key.Name, "PageMarkupMode", (int)PrintOptions.PageMarkupMode);
        }

        public virtual void Load(XmlReader xmlIn) {
            XmlSerializer serializer = this.GetSerializer();

            // Skips the wrapper element that Save writes around the serializer output; the element
            // name is not checked.
            xmlIn.ReadStartElement();
            DiagrammingOptionsGroup optionGroup = serializer.Deserialize(xmlIn) as DiagrammingOptionsGroup;
            xmlIn.ReadEndElement();
            if (optionGroup != null) {
                // Copying into this, rather than replacing it, keeps this instance and its
                // subscribers; CopyTo's setters raise Changed for the page and print settings.
                optionGroup.CopyTo(this);
            }
        }

        public virtual void Save(XmlWriter xmlOut) {
            XmlSerializer serializer = this.GetSerializer();

            // The serializer writes its own root element inside this outer xmlTagName element,
            // which Load expects to consume.
            xmlOut.WriteStartElement(xmlTagName);
            serializer.Serialize(xmlOut, this);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Default lookup is not supported for any name, in either form.
        /// </summary>
        public object GetDefaultValue(string optionName) {
            throw new NotSupportedException();
        }

        public T GetDefaultValue<T>(string optionName) {
            throw new NotSupportedException();
        }

        public T GetValue<T>(string optionName) {
            // Unboxes the object result, so for DiagramDescribe T must be bool or object or the
            // cast throws; any unsupported name throws from GetValue first.
            return (T) this.GetValue(optionName);
        }

        public virtual object GetValue(string optionName) {
            if (optionName == "DiagramDescribe") {
                // DiagramDescribe is the only supported name; it reports the field's value, and
                // any other name throws.
                return this.DiagramDescribe;
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Setting by name is not supported for any option, DiagramDescribe included.
        /// </summary>
        public void SetValue(string optionName, object value) {
            throw new NotSupportedException();
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// The settings objects are cloned, not shared, so the target never holds the source's
        /// instances; a null or wrong-typed argument fails the type check and throws
        /// ArgumentException.
        /// </summary>
        public virtual void CopyTo(IOptionGroup optionGroup) {
            DiagrammingOptionsGroup DIOptionsGroup = optionGroup as DiagrammingOptionsGroup;

            if (!(optionGroup is DiagrammingOptionsGroup)) {
                throw new ArgumentException("Wrong argument type.", "optionGroup");
            }

            // Assigning through the properties moves the target's subscriptions onto the new
            // clones and raises the target's Changed event.
            DIOptionsGroup.PageOptions = (PageOptions)this.PageOptions.Clone();
            DIOptionsGroup.PrintOptions = (PrintOptions)this.PrintOptions.Clone();
            DIOptionsGroup.DiagramDescribe = this.DiagramDescribe;
        }

        public object Clone() {
            // MemberwiseClone copies the Changed delegate and both settings references; Changed is
            // cleared so CopyTo's setter calls do not notify the source's listeners. The setters
            // then remove the clone's handler from the shared objects, where it was never added,
            // leaving the source's own subscriptions intact.
            DiagrammingOptionsGroup clone = (DiagrammingOptionsGroup)this.MemberwiseClone();
            clone.Changed = null;
            this.CopyTo(clone);
            return clone;
        }

        #endregion

        #region IOptionGroup Members

        public virtual bool IsOptionSupported(string optionName) {
            // Agrees with GetValue: DiagramDescribe is the only name reported as supported.
            if (optionName == "DiagramDescribe") {
                return true;
            }
            return false;
        }

        #endregion
    }
}
