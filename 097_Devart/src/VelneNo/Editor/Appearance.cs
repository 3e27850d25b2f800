/*
 * Holds the editor's delimiter characters, enabled flag and color, along with a snapshot type and
 * key-binding records that round-trip through text. EditorSettings keeps a cached one-character
 * string for each character and repaints its owning view on every real change. Inside a
 * BeginUpdate/EndUpdate batch it repaints once, at the end, instead. EditorSettingsState either
 * stores values on its own or, once bound to an EditorSettings, reads and writes through to it;
 * Capture copies live values in and Apply pushes them back. KeyBindingDefinition rebuilds a
 * binding's delegates and argument from a method path and value text, using reflection over the
 * document and the view's action list.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	internal class EditorSettings : IEditorSettings
	{
		/// <summary>
		/// The document whose view is repainted on change; it is null for settings made with the
		/// parameterless constructor, which then never repaint.
		/// </summary>
		private Document owner;

		/// <summary>
		/// The cached string forms of the delimiter characters are rebuilt by each setter, so the
		/// Get...Text methods return a stored instance instead of allocating on every call.
		/// </summary>
		private string endCharText;

		private string startCharText;

		private string escapeCharText;

		private string separatorCharText;

		private string quoteCharText;

		/// <summary>
		/// Nesting depth of BeginUpdate calls; notifications are suppressed while it is above zero.
		/// </summary>
		private int updateCount;

		private bool enabled;

		protected void BeginUpdate()
		{
			this.updateCount++;
		}

		/// <summary>
		/// Only the call that brings the depth back to zero repaints, so nested batches produce a
		/// single repaint at the outermost end.
		/// </summary>
		protected void EndUpdate()
		{
			this.updateCount--;
			if (this.updateCount == 0)
			{
				this.NotifyChanged();
			}
		}

		/// <summary>
		/// Repaints the owner through its view-control form, but only outside a batch and only when
		/// an owner is set.
		/// </summary>
		protected void NotifyChanged()
		{
			if (this.updateCount == 0 && this.owner != null)
			{
				((ViewControl)this.owner).Invalidate();
			}
		}

		private char startChar = EditorConstants.DefaultStartChar;

		private char endChar = EditorConstants.DefaultEndChar;

		private char escapeChar = EditorConstants.DefaultEscapeChar;

		private char separatorChar = EditorConstants.DefaultSeparatorChar;

		private char quoteChar = EditorConstants.DefaultQuoteChar;

		private Color color = EditorConstants.DefaultColor;

		/// <summary>
		/// Field initializers run before this body, so the cached strings start out as the default
		/// characters.
		/// </summary>
		public EditorSettings()
		{
			this.endCharText = this.endChar.ToString();
			this.startCharText = this.startChar.ToString();
			this.escapeCharText = this.escapeChar.ToString();
			this.separatorCharText = this.separatorChar.ToString();
			this.quoteCharText = this.quoteChar.ToString();
		}

		/// <summary>
		/// Chains to the parameterless constructor so the cached strings are filled before the
		/// owner is attached.
		/// </summary>
		public EditorSettings(Document owner) : this()
		{
			this.owner = owner;
		}

		/// <summary>
		/// System.Drawing.Color equality also compares named-color identity, so a color with the
		/// default's ARGB value but built another way still counts as custom.
		/// </summary>
		public bool HasCustomColor()
		{
			return this.color != EditorConstants.DefaultColor;
		}

		/// <summary>
		/// Each Has... method reports whether the value differs from its EditorConstants default.
		/// </summary>
		public bool HasStartChar()
		{
			return this.startChar != EditorConstants.DefaultStartChar;
		}

		public bool HasEndChar()
		{
			return this.endChar != EditorConstants.DefaultEndChar;
		}

		public bool HasEscapeChar()
		{
			return this.escapeChar != EditorConstants.DefaultEscapeChar;
		}

		public bool HasSeparatorChar()
		{
			return this.separatorChar != EditorConstants.DefaultSeparatorChar;
		}

		public bool HasQuoteChar()
		{
			return this.quoteChar != EditorConstants.DefaultQuoteChar;
		}

		public void CopyFrom(IEditorSettings source)
		{
			// Batching turns the seven setters, each of which would notify on change, into one
			// repaint request when this is the outermost batch, even if nothing changed. The
			// finally keeps the depth balanced if a getter on the source throws.
			this.BeginUpdate();
			try
			{
				this.SetEndChar(source.GetEndChar());
				this.SetStartChar(source.GetStartChar());
				this.SetSeparatorChar(source.GetSeparatorChar());
				this.SetEscapeChar(source.GetEscapeChar());
				this.SetQuoteChar(source.GetQuoteChar());
				this.SetEnabled(source.IsEnabled());
				this.SetColor(source.GetColor());
			}
			finally
			{
				this.EndUpdate();
			}
		}

		public virtual void ResetStartChar()
		{
			this.SetStartChar(EditorConstants.DefaultStartChar);
		}

		public virtual void ResetEndChar()
		{
			this.SetEndChar(EditorConstants.DefaultEndChar);
		}

		public virtual void ResetEscapeChar()
		{
			this.SetEscapeChar(EditorConstants.DefaultEscapeChar);
		}

		public virtual void ResetSeparatorChar()
		{
			this.SetSeparatorChar(EditorConstants.DefaultSeparatorChar);
		}

		public virtual void ResetQuoteChar()
		{
			this.SetQuoteChar(EditorConstants.DefaultQuoteChar);
		}

		public virtual void ResetColor()
		{
			this.SetColor(EditorConstants.DefaultColor);
		}

		/// <summary>
		/// Enabled has no EditorConstants default; resetting turns it off.
		/// </summary>
		public virtual void ResetEnabled()
		{
			this.SetEnabled(false);
		}

		public bool IsEnabled()
		{
			return this.enabled;
		}

		public void SetEnabled(bool value)
		{
			if (this.enabled != value)
			{
				this.enabled = value;
				this.NotifyChanged();
			}
		}

		public char GetStartChar()
		{
			return this.startChar;
		}

		/// <summary>
		/// Each setter compares first and returns early on an equal value; otherwise it stores the
		/// value, refreshes the cached text and notifies.
		/// </summary>
		public void SetStartChar(char value)
		{
			if (this.startChar != value)
			{
				this.startChar = value;
				this.startCharText = this.startChar.ToString();
				this.NotifyChanged();
			}
		}

		public char GetEndChar()
		{
			return this.endChar;
		}

		public void SetEndChar(char value)
		{
			if (this.endChar != value)
			{
				this.endChar = value;
				this.endCharText = this.endChar.ToString();
				this.NotifyChanged();
			}
		}

		public char GetEscapeChar()
		{
			return this.escapeChar;
		}

		public void SetEscapeChar(char value)
		{
			if (this.escapeChar != value)
			{
				this.escapeChar = value;
				this.escapeCharText = this.escapeChar.ToString();
				this.NotifyChanged();
			}
		}

		public char GetSeparatorChar()
		{
			return this.separatorChar;
		}

		public void SetSeparatorChar(char value)
		{
			if (this.separatorChar != value)
			{
				this.separatorChar = value;
				this.separatorCharText = this.separatorChar.ToString();
				this.NotifyChanged();
			}
		}

		public char GetQuoteChar()
		{
			return this.quoteChar;
		}

		public void SetQuoteChar(char value)
		{
			if (this.quoteChar != value)
			{
				this.quoteChar = value;
				this.quoteCharText = this.quoteChar.ToString();
				this.NotifyChanged();
			}
		}

		public Color GetColor()
		{
			return this.color;
		}

		public void SetColor(Color value)
		{
			if (this.color != value)
			{
				this.color = value;
				this.NotifyChanged();
			}
		}

		public string GetEndCharText()
		{
			return this.endCharText;
		}

		public string GetStartCharText()
		{
			return this.startCharText;
		}

		public string GetEscapeCharText()
		{
			return this.escapeCharText;
		}

		public string GetSeparatorCharText()
		{
			return this.separatorCharText;
		}

		public string GetQuoteCharText()
		{
			return this.quoteCharText;
		}

		/// <summary>
		/// The snapshot is bound to this object but keeps its default values until Capture is
		/// called; reads through it return live values in the meantime.
		/// </summary>
		public object CreateState()
		{
			return new EditorSettingsState(this);
		}

		/// <summary>
		/// Apply rebinds the snapshot to this object and writes every stored value through the
		/// normal setters, so each value that differs causes its own notification.
		/// </summary>
		public void RestoreState(object value)
		{
			((EditorSettingsState)value).Apply(this);
		}
	}
	/// <summary>
	/// Works in two modes: unbound (owner null), its getters return its own fields; bound, its
	/// getters read the owner while its setters update both the field and the owner.
	/// </summary>
	internal class EditorSettingsState
	{
		private EditorSettings owner;

		private bool enabled;

		private char startChar = EditorConstants.DefaultStartChar;

		private char endChar = EditorConstants.DefaultEndChar;

		private char escapeChar = EditorConstants.DefaultEscapeChar;

		private char separatorChar = EditorConstants.DefaultSeparatorChar;

		private char quoteChar = EditorConstants.DefaultQuoteChar;

		/// <summary>
		/// Color is kept as text produced by ColorTextConverter rather than as a Color value.
		/// </summary>
		private string colorName = EditorConstants.DefaultColor.Name;

		public EditorSettingsState()
		{
		}

		public EditorSettingsState(EditorSettings owner) : this()
		{
			this.owner = owner;
		}

		/// <summary>
		/// Without an owner there is nothing to copy, so the stored values stay as they are. While
		/// bound, the getters read the owner, so each line copies a live value into the matching
		/// field.
		/// </summary>
		public virtual void Capture()
		{
			if (this.owner == null)
			{
				return;
			}
			this.enabled = this.IsEnabled();
			this.startChar = this.GetStartChar();
			this.endChar = this.GetEndChar();
			this.escapeChar = this.GetEscapeChar();
			this.separatorChar = this.GetSeparatorChar();
			this.colorName = this.GetColorName();
			this.quoteChar = this.GetQuoteChar();
		}

		/// <summary>
		/// Replaces any previous binding with the given settings before pushing values, so later
		/// reads and writes on this snapshot go to that object. No batch is opened here, so the
		/// settings notify separately for each value that differs.
		/// </summary>
		public virtual void Apply(EditorSettings owner)
		{
			this.owner = owner;
			this.SetEnabled(this.enabled);
			this.SetStartChar(this.startChar);
			this.SetEndChar(this.endChar);
			this.SetEscapeChar(this.escapeChar);
			this.SetSeparatorChar(this.separatorChar);
			this.SetColorName(this.colorName);
			this.SetQuoteChar(this.quoteChar);
		}

		public bool IsEnabled()
		{
			if (this.owner == null)
			{
				return this.enabled;
			}
			return this.owner.IsEnabled();
		}

		public void SetEnabled(bool value)
		{
			this.enabled = value;
			if (this.owner != null)
			{
				this.owner.SetEnabled(value);
			}
		}

		public char GetStartChar()
		{
			if (this.owner == null)
			{
				return this.startChar;
			}
			return this.owner.GetStartChar();
		}

		public void SetStartChar(char value)
		{
			this.startChar = value;
			if (this.owner != null)
			{
				this.owner.SetStartChar(value);
			}
		}

		public char GetEndChar()
		{
			if (this.owner == null)
			{
				return this.endChar;
			}
			return this.owner.GetEndChar();
		}

		public void SetEndChar(char value)
		{
			this.endChar = value;
			if (this.owner != null)
			{
				this.owner.SetEndChar(value);
			}
		}

		public char GetEscapeChar()
		{
			if (this.owner == null)
			{
				return this.escapeChar;
			}
			return this.owner.GetEscapeChar();
		}

		public void SetEscapeChar(char value)
		{
			this.escapeChar = value;
			if (this.owner != null)
			{
				this.owner.SetEscapeChar(value);
			}
		}

		public char GetSeparatorChar()
		{
			if (this.owner == null)
			{
				return this.separatorChar;
			}
			return this.owner.GetSeparatorChar();
		}

		public void SetSeparatorChar(char value)
		{
			this.separatorChar = value;
			if (this.owner != null)
			{
				this.owner.SetSeparatorChar(value);
			}
		}

		public char GetQuoteChar()
		{
			if (this.owner == null)
			{
				return this.quoteChar;
			}
			return this.owner.GetQuoteChar();
		}

		public void SetQuoteChar(char value)
		{
			this.quoteChar = value;
			if (this.owner != null)
			{
				this.owner.SetQuoteChar(value);
			}
		}

		public string GetColorName()
		{
			if (this.owner == null)
			{
				return this.colorName;
			}
			// Bound reads convert the owner's current Color to text, and SetColorName converts
			// back with FromText, so colors pass through the converter in both directions.
			return ColorTextConverter.ToText(this.owner.GetColor());
		}

		public void SetColorName(string value)
		{
			this.colorName = value;
			if (this.owner != null)
			{
				this.owner.SetColor(ColorTextConverter.FromText(value));
			}
		}
	}
	/// <summary>
	/// XmlSerializer skips the fields marked XmlIgnore (key, argument and both delegates); of the
	/// public fields, only the two indexes are written.
	/// </summary>
	internal class KeyBinding
	{
		[XmlIgnore]
		public Keys Shortcut;

		[XmlIgnore]
		public object Argument;

		public int firstIndex;

		public int lastIndex;

		[XmlIgnore]
		public CommandDelegate Command;

		[XmlIgnore]
		public BindTarget Callback;

		public KeyBinding()
		{
		}

		public KeyBinding(Keys key, BindTarget callback, CommandDelegate command, object argument, int first, int last)
		{
			this.Shortcut = key;
			this.Callback = callback;
			this.Command = command;
			this.Argument = argument;
			this.firstIndex = first;
			this.lastIndex = last;
		}

		/// <summary>
		/// Callback takes priority: a bound callback prints as TypeName.Method and a command as
		/// TypeName.Method(argument), for example Foo.Bar(5) for an int argument 5. The type name
		/// is the delegate target's runtime type.
		/// </summary>
		public override string ToString()
		{
			if (this.Callback != null)
			{
				return this.Callback.Target.GetType().Name + "." + this.Callback.Method.Name;
			}
			if (this.Command != null)
			{
				string[] array = new string[6];
				array[0] = this.Command.Target.GetType().Name;
				array[1] = ".";
				array[2] = this.Command.Method.Name;
				array[3] = "(";
				array[4] = this.Argument.ToString();
				array[5] = ")";
				return string.Concat(array);
			}
			return base.ToString();
		}

		/// <summary>
		/// Uses the same priority as ToString; an empty string means neither delegate is set.
		/// </summary>
		public string GetMethodName()
		{
			if (this.Callback != null)
			{
				return this.Callback.Method.Name;
			}
			if (this.Command != null)
			{
				return this.Command.Method.Name;
			}
			return string.Empty;
		}

		public void SetMethodName(string value)
		{
		}
	}
	/// <summary>
	/// Adds text forms of the binding target and argument. The Set... methods only store text,
	/// Resolve turns that text back into delegates and an argument, and the Get... methods compute
	/// text from the current delegates and argument.
	/// </summary>
	internal class KeyBindingDefinition : KeyBinding
	{
		/// <summary>
		/// Inputs recorded by SetMethodPath, SetKind and SetValueText and read only by Resolve.
		/// </summary>
		private string methodPath;

		private ParamType kind;

		private string valueText;

		public KeyBindingDefinition(Keys key, BindTarget callback, CommandDelegate command, object argument, int first, int last) : base(key, callback, command, argument, first, last)
		{
		}

		public KeyBindingDefinition()
		{
		}

		/// <summary>
		/// Looks one level deep. It returns the source itself if its runtime type name equals
		/// typeName, otherwise the value of the first public instance property whose declared type
		/// is named typeName or typeName prefixed with I. Returns null when source is null or
		/// nothing matches; a matched property may itself return null.
		/// </summary>
		private object FindTarget(object source, string typeName)
		{
			if (source != null)
			{
				if (source.GetType().Name == typeName)
				{
					return source;
				}
				PropertyInfo[] properties = source.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
				for (int i = 0; i < properties.Length; i++)
				{
					PropertyInfo property = properties[i];
					if (property.PropertyType.Name == typeName || property.PropertyType.Name == "I" + typeName)
					{
						return property.GetValue(source, null);
					}
				}
			}
			return null;
		}

		public void Resolve(Document document)
		{
			// A null or empty path leaves the current delegates untouched. A non-empty path clears
			// both first, so a path that fails to resolve leaves the binding with neither.
			if (this.methodPath != null && this.methodPath != string.Empty)
			{
				this.Callback = null;
				this.Command = null;
				// The path splits at its last dot into a target type name and a method name, e.g.
				// "Foo.Bar" gives Foo and Bar; a path without a dot resolves nothing.
				int num = this.methodPath.LastIndexOf('.');
				if (num >= 0)
				{
					BinaryConverter actionList = document.GetView().GetActions();
					object target = this.FindTarget(document, this.methodPath.Substring(0, num));
					if (target != null)
					{
						string text = this.methodPath.Substring(num + 1);
						// Candidates are the public instance fields of the view's action list. The
						// first delegate whose target is the same object (by reference) and whose
						// method has the same name wins.
						FieldInfo[] fields = actionList.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
						for (int i = 0; i < fields.Length; i++)
						{
							FieldInfo field = fields[i];
							object value = field.GetValue(actionList);
							if (value is BindTarget)
							{
								BindTarget callback = (BindTarget)value;
								if (callback.Target == target && callback.Method.Name == text)
								{
									this.Callback = callback;
									break;
								}
							}
							if (value is CommandDelegate)
							{
								CommandDelegate command = (CommandDelegate)value;
								if (command.Target == target && command.Method.Name == text)
								{
									this.Command = command;
									break;
								}
							}
						}
					}
				}
			}
			// Argument parsing runs independently of the path; ParamType.None or an empty value
			// text leaves Argument unchanged.
			if (this.kind != ParamType.None && this.valueText != string.Empty)
			{
				switch (this.kind)
				{
				case ParamType.I4:
					base.Argument = int.Parse(this.valueText);
					return;
				case ParamType.Ch:
					// Characters are stored as their numeric code, so the text 9 yields (char)9,
					// the tab character.
					base.Argument = (char)int.Parse(this.valueText);
					return;
				case ParamType.Lo:
					// Compared against the enum names without regard to case; any other text
					// yields SelectionType.None.
					if (string.Compare(this.valueText, SelectionType.Block.ToString(), true) == 0)
					{
						base.Argument = SelectionType.Block;
						return;
					}
					if (string.Compare(this.valueText, SelectionType.Stream.ToString(), true) == 0)
					{
						base.Argument = SelectionType.Stream;
						return;
					}
					base.Argument = SelectionType.None;
					return;
				default:
					return;
				}
			}
		}

		/// <summary>
		/// Derived from the runtime type of Argument, not from the kind stored by SetKind.
		/// </summary>
		public ParamType GetKind()
		{
			if (base.Argument is int)
			{
				return ParamType.I4;
			}
			if (base.Argument is char)
			{
				return ParamType.Ch;
			}
			if (base.Argument is SelectionType)
			{
				return ParamType.Lo;
			}
			return ParamType.None;
		}

		public void SetKind(ParamType value)
		{
			this.kind = value;
		}

		public string GetValueText()
		{
			if (base.Argument == null)
			{
				return string.Empty;
			}
			if (!(base.Argument is char))
			{
				return base.Argument.ToString();
			}
			// A char is written as its numeric code so that Resolve's Ch case can parse it back.
			// Other arguments use ToString, e.g. SelectionType.Block gives Block, which Resolve
			// matches case-insensitively.
			int num = (char)base.Argument;
			return num.ToString();
		}

		public void SetValueText(string value)
		{
			this.valueText = value;
		}

		/// <summary>
		/// Produces the TypeName.Method form that Resolve splits at the last dot and FindTarget
		/// matches by type name.
		/// </summary>
		public string GetMethodPath()
		{
			if (this.Callback != null)
			{
				return this.Callback.Target.GetType().Name + "." + this.Callback.Method.Name;
			}
			if (this.Command != null)
			{
				return this.Command.Target.GetType().Name + "." + this.Command.Method.Name;
			}
			return string.Empty;
		}

		public void SetMethodPath(string value)
		{
			this.methodPath = value;
		}
	}
}
