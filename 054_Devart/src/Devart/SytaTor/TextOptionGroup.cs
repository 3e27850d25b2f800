/*
 * Option group for text-editor settings, with two kinds of state. The flag and number fields
 * marked Persistent are left to the base class. FontColorsOptions, a sorted list of named
 * TextElement entries, is copied, loaded and saved here. SetDefaults fills that list. Both Load
 * overloads update only entries already in the list, so SetDefaults must run before a load, or
 * stored colours are silently dropped. Save writes each entry's SerializationString under its key:
 * to a "FontColorsOptions" registry subkey, or as property elements that Load(XmlReader) reads
 * back.
 */
using Devart.Shell; using Devart.Shell.Common.OptionGroup;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using Devart.SytaTor.Utils;
using Microsoft.Win32;

namespace Devart.SytaTor
{
	internal sealed class TextOptionGroup : OptionGroup
	{
		[DefaultValue(true)]
		[PersistentAttribute]
		public bool ShowIndicatorMargin = true;
		
		/// <summary>
		/// Keys are element names and values are TextElement objects. The field has no Persistent
		/// mark, so the overrides below store it by hand.
		/// </summary>
		public SortedList FontColorsOptions;
		
		[DefaultValue(false)]
		[PersistentAttribute]
		public bool ShowLineNumbers = false;
		
		[PersistentAttribute,
		DefaultValue(false)]
		public bool ShowWhiteSpaces = false;
		
		[DefaultValue(false)]
		[PersistentAttribute]
		public bool WordWrap = false;
		
		[DefaultValue(false)]
		[PersistentAttribute]
		public bool VirtualWhitespace = false;
		
		[PersistentAttribute,
		DefaultValue(true)]
		public bool ShowVScroll = true;
		
		[DefaultValue(true)]
		[PersistentAttribute]
		public bool ShowHScroll = true;

		#region TabOptions

		[DefaultValue(IndentStyle.Smart)]
		[PersistentAttribute]
		public IndentStyle IndentStyle = IndentStyle.Smart;
		
		[PersistentAttribute,
		DefaultValue(2)]
		public int IndentSize = 2;
		
		[PersistentAttribute,
		DefaultValue(2)]
		public int TabSize = 2;
		
		[DefaultValue(false)]
		[PersistentAttribute]
		public bool KeepTabs = false;

		#endregion

        #region Editor Options

        [PersistentAttribute,
        DefaultValue(true)]
        public bool BracketMatching = true;

        [PersistentAttribute,
        DefaultValue(true)]
        public bool AutoListMembers = true;

        [PersistentAttribute,
        DefaultValue(true)]
        public bool ShowAfterFirstCharTyped = true;

        [PersistentAttribute,
        DefaultValue(true)]
        public bool ShowParameterInfo = true;

        [PersistentAttribute,
        DefaultValue(true)]
        public bool ShowQuickInfo = true;

        #endregion
        
        public TextOptionGroup()
		{
			// The list starts empty. A capacity of 25 is only a starting size; SetFontColorOptions
			// adds 26 entries, so the list grows once.
			this.FontColorsOptions = new SortedList(25);
		}

		public override void SetDefaults()
		{
			base.SetDefaults();
			// Entries are assigned through the indexer, so calling SetDefaults again replaces each
			// key's element rather than throwing on a duplicate key.
			SetFontColorOptions(this.FontColorsOptions);
		}

		public override void CopyTo(IOptionGroup optionGroup)
		{
			base.CopyTo(optionGroup);
			// The cast throws InvalidCastException if the target is another kind of option group.
			TextOptionGroup groupToSave = (TextOptionGroup)optionGroup;
			
			// font & colors
			groupToSave.FontColorsOptions.Clear();
			// The old list is cleared before it is replaced, so anything still holding that list
			// sees it empty. The new list is sized to this group's count.
			groupToSave.FontColorsOptions = new SortedList(this.FontColorsOptions.Count);

			TextElement el;
			// Keys come from a list that has unique keys, and they go into an empty list, so Add
			// cannot hit a duplicate.
			foreach (string key in this.FontColorsOptions.Keys)
			{
				el = (TextElement)this.FontColorsOptions[key];
				groupToSave.FontColorsOptions.Add(key, el);
			}
		}

		public override object	GetValue(string optionName)
		{
			// The group's own list object is returned, so callers that change it change this
			// group's entries.
			if (optionName == "FontColorsOptions")
				return FontColorsOptions;
			return base.GetValue(optionName);
		}

		public override void Load(RegistryKey key)
		{
			base.Load(key);

			// OpenSubKey returns null when the subkey is absent. The using statement skips Dispose
			// on null, and the if leaves every entry at its current value.
			using (RegistryKey colorsKey = key.OpenSubKey("FontColorsOptions"))
			if(colorsKey != null)
			{
				// Only names already in the list are looked up. Registry values with other names
				// are ignored, and a missing value leaves its entry unchanged.
				for(int i = 0; i < this.FontColorsOptions.Count; i++)
				{
					// A registry value stored as a non-string type, such as a DWORD, makes this
					// cast throw.
					string s =	(string)colorsKey.GetValue((string)this.FontColorsOptions.GetKey(i));
					if(s != null)
					{
						TextElement el = (TextElement)this.FontColorsOptions.GetByIndex(i);
						el.SerializationString = s;
						// Setting an existing key replaces its value without changing Count or
						// order, so index i stays valid for the rest of the loop.
						this.FontColorsOptions[this.FontColorsOptions.GetKey(i)] = el;
					}
				}
			}
		}

		public override void Load(XmlReader xmlIn)
		{
			base.Load(xmlIn);

			// Each pass reads one element. The loop stops at the enclosing end tag or at the end
			// of input.
			while (xmlIn.NodeType != XmlNodeType.EndElement && !xmlIn.EOF)
			{
				// The attribute must be read before the content, because ReadElementContentAs
				// moves the reader past the element.
				string memberName = xmlIn.GetAttribute(XmlStorage.MemberNameXmlAtribute);
				// This reads the element's text and moves past its end tag, which is what advances
				// the loop. The reader must be on an element, or the call throws.
				string value = (string)xmlIn.ReadElementContentAs(typeof(string), null);

				if (memberName != null && value != null)
				{
					// A name not already in the list yields null here and is skipped,
					// so SetDefaults must run first.
					TextElement el = (TextElement)this.FontColorsOptions[memberName];
					if (el != null)
					{
						el.SerializationString = value;
						this.FontColorsOptions[memberName] = el;
					}
				}
			}
		}

		public override void Save(RegistryKey key)
		{
			base.Save(key);

			// CreateSubKey opens the subkey or creates it. SetValue overwrites values with the
			// same name, but registry values whose names are no longer in the list are left in
			// place.
			using (RegistryKey colorsKey = key.CreateSubKey("FontColorsOptions"))
			{
				// A SortedList enumerates in key order, so values are written in sorted name
				// order.
				foreach (DictionaryEntry entry in FontColorsOptions)
					colorsKey.SetValue((string)entry.Key, ((TextElement)entry.Value).SerializationString);
			}
		}

		public override void Save(XmlWriter xmlOut)
		{
			base.Save(xmlOut);
			
			// Each entry becomes one property element carrying its name in the member-name
			// attribute and its SerializationString as content. This is the shape Load(XmlReader)
			// expects.
			foreach (DictionaryEntry entry in this.FontColorsOptions)
			{
				xmlOut.WriteStartElement(XmlStorage.PropertyXmlElement);
				xmlOut.WriteAttributeString(XmlStorage.MemberNameXmlAtribute, (string)entry.Key);
				xmlOut.WriteValue(((TextElement)entry.Value).SerializationString);
				xmlOut.WriteEndElement();
			}
		}

        /// <summary>
        /// Fills any given list with the built-in entries: 19 general ones followed by 7 XML ones.
        /// Each key is assigned through the indexer, so an existing element is replaced by a new
        /// one.
        /// </summary>
        public void SetFontColorOptions(SortedList options)
        {
            TextElement textElement;
            // Only the debugger and line-highlight entries, plus Select Marker, pass this flag;
            // the other entries use the shorter constructor.
            const TextElementControls listenersFlags = TextElementControls.Synchronize;

            // Debugger items
            textElement = new TextElement(FontStyle.Regular, Color.White, Color.DarkRed, TextSR.TextEditorOption_Breakpoint, listenersFlags, false);
            options["Breakpoint"] = textElement;

            textElement = new TextElement(FontStyle.Regular, Color.White, Color.DarkRed, TextSR.TextEditorOption_BreakpointDisabled, listenersFlags, true);
            options["BreakpointDisabled"] = textElement;

            textElement = new TextElement(FontStyle.Regular, Color.Yellow, Color.Maroon, TextSR.TextEditorOption_BreakpointError, listenersFlags, false);
            options["BreakpointInvalid"] = textElement;

            textElement = new TextElement(FontStyle.Regular, Color.Blue, Color.White, TextSR.TextEditorOption_BuiltinDataType);
            options["DataType"] = textElement;

            textElement = new TextElement(FontStyle.Regular, Color.Maroon, Color.White, TextSR.TextEditorOption_BuiltinFunction);
            options["Function"] = textElement;

            textElement = new TextElement(FontStyle.Regular, Color.Black, Color.LightGreen, TextSR.TextEditorOption_CallReturn, listenersFlags, false);
            options["CallReturn"] = textElement;

            textElement = new TextElement(FontStyle.Regular, Color.DarkGray, Color.Transparent, TextSR.TextEditorOption_Comment);
            options["Comment"] = textElement;

            textElement = new TextElement(FontStyle.Regular, Color.Black, Color.Yellow, TextSR.TextEditorOption_CurrentStatement, listenersFlags, false);
            options["CurrentStatement"] = textElement;

            textElement = new TextElement(FontStyle.Regular, SystemColors.ControlText, Color.Transparent, TextSR.TextEditorOption_Identifier);
            options["Identifier"] = textElement;

            textElement = new TextElement(FontStyle.Regular, Color.Blue, Color.Transparent, TextSR.TextEditorOption_Keyword);
            options["Keyword"] = textElement;

            textElement = new TextElement(FontStyle.Regular, Color.Green, Color.Transparent, TextSR.TextEditorOption_Number);
            options["Number"] = textElement;

            textElement = new TextElement(FontStyle.Regular, Color.Red, Color.Transparent, TextSR.TextEditorOption_ProgramBlockLabel);
            options["ProgramLabel"] = textElement;

            textElement = new TextElement(FontStyle.Regular, Color.Yellow, Color.Navy, TextSR.TextEditorOption_SelectedLine, listenersFlags, false);
            options["SelectedLine"] = textElement;

            textElement = new TextElement(FontStyle.Regular, Color.DarkGreen, Color.Transparent, TextSR.TextEditorOption_Region);
            options["Region"] = textElement;

            textElement = new TextElement(FontStyle.Regular, Color.Lavender, Color.Transparent, TextSR.TextEditorOption_SelectMarker, listenersFlags, true);
            // For this entry, EnabledControls is set after construction to Foreground alone.
            textElement.EnabledControls = TextElementControls.Foreground;
            options["Select Marker"] = textElement;

            textElement = new TextElement(FontStyle.Regular, Color.Teal, Color.Transparent, TextSR.TextEditorOption_String);
            options["String"] = textElement;

            textElement = new TextElement(FontStyle.Regular, SystemColors.ControlText, Color.Transparent, TextSR.TextEditorOption_Separator);
            options["Text"] = textElement;

            textElement = new TextElement(FontStyle.Regular, Color.Teal, Color.Transparent, TextSR.TextEditorOption_Whitespace);
            textElement.EnabledControls = TextElementControls.Foreground;
            options["Whitespace"] = textElement;

            // Names containing spaces, such as "Plain Text" and "Select Marker", are used
            // unchanged as registry value names and XML attribute values. Plain Text alone takes
            // both its colours from SystemColors and enables Foreground, Background and Select.
            textElement = new TextElement(FontStyle.Regular, SystemColors.ControlText, SystemColors.Window, TextSR.TextEditorOption_PlainText);
            textElement.EnabledControls = TextElementControls.Foreground | TextElementControls.Background | TextElementControls.Select;
            options["Plain Text"] = textElement;

            // Xml items
            textElement = new TextElement(FontStyle.Regular, SystemColors.ControlText, Color.Transparent, TextSR.TextEditorOption_XmlIdents);
            textElement.EnabledControls = TextElementControls.Foreground | TextElementControls.Background | TextElementControls.Select;
            options["idents"] = textElement;

            textElement = new TextElement(FontStyle.Regular, Color.Green, Color.Transparent, TextSR.TextEditorOption_XmlNumbers);
            textElement.EnabledControls = TextElementControls.Foreground | TextElementControls.Background | TextElementControls.Select;
            options["numbers"] = textElement;

            textElement = new TextElement(FontStyle.Regular, Color.Blue, Color.Transparent, TextSR.TextEditorOption_XmlReswords);
            textElement.EnabledControls = TextElementControls.Foreground | TextElementControls.Background | TextElementControls.Select;
            options["reswords"] = textElement;

            textElement = new TextElement(FontStyle.Italic, Color.Silver, Color.Transparent, TextSR.TextEditorOption_XmlComments);
            textElement.EnabledControls = TextElementControls.Foreground | TextElementControls.Background | TextElementControls.Select;
            options["comments"] = textElement;

            textElement = new TextElement(FontStyle.Regular, Color.Blue, Color.Transparent, TextSR.TextEditorOption_XmlStrings);
            textElement.EnabledControls = TextElementControls.Foreground | TextElementControls.Background | TextElementControls.Select;
            options["strings"] = textElement;

            // specialreswords is the only bold entry, and comments at 357 is the only italic one;
            // all other entries are regular.
            textElement = new TextElement(FontStyle.Bold, Color.Magenta, Color.Transparent, TextSR.TextEditorOption_XmlSpecialReswords);
            textElement.EnabledControls = TextElementControls.Foreground | TextElementControls.Background | TextElementControls.Select;
            options["specialreswords"] = textElement;

            textElement = new TextElement(FontStyle.Regular, Color.Red, Color.Transparent, TextSR.TextEditorOption_XmlTagnames);
            textElement.EnabledControls = TextElementControls.Foreground | TextElementControls.Background | TextElementControls.Select;
            options["tagnames"] = textElement;
        }
    }
}
