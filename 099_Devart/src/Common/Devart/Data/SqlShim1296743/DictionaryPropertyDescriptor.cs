/*
 * Exposes one entry of a connection string builder as a property descriptor, so that property
 * grids and data binding can read and write the builder's keyed values. Every value operation
 * casts the component to ConnectionStringBuilderBase and uses DisplayName as the key. DisplayName
 * comes from the first DisplayNameAttribute passed in, or else from the base display name. Set and
 * reset call the OnValueChanged hook only after NotifyOnChange has been set to true. A component
 * that is not such a builder reads as null, ignores writes and resets, and reports nothing to
 * reset or serialize.
 */
using System;
using System.ComponentModel;

namespace Devart.Common.Devart.Data.SqlShim1296743
{
  internal class DictionaryPropertyDescriptor : System.ComponentModel.PropertyDescriptor
  {
    private Type _componentType;
    private Type _propertyType;
    private bool _readOnly;
    private bool _isSubscribed;
    private string _displayName;

    public DictionaryPropertyDescriptor(string name, Type componentType, Type propertyType, bool isReadOnly, Attribute[] attributes)
      : base(name, attributes)
    {
      _componentType = componentType;
      _propertyType = propertyType;
      _readOnly = isReadOnly;

      // Start from the base display name, then stop at the first DisplayNameAttribute, so any
      // later one is ignored. The attributes array must not be null, because the loop reads its
      // Length.
      this._displayName = base.DisplayName;
      for (var i = 0; i < attributes.Length; ++i)
      {
        var attribute = attributes[i];
        if (attribute is DisplayNameAttribute)
        {
          this._displayName = ((DisplayNameAttribute)attribute).DisplayName;
          break;
        }
      }
    }

    public override bool CanResetValue(object component)
    {
      // Uses the same test as ShouldSerializeValue, so only an entry the builder would serialize
      // counts as resettable.
      var composite = component as global::Devart.Common.ConnectionStringBuilderBase;
      if (null != composite)
        return composite.ShouldSerialize(this.DisplayName);
      return false;
    }

    public override object GetValue(object component)
    {
      var composite = component as global::Devart.Common.ConnectionStringBuilderBase;
      object value;
      // A key missing from the builder reads as null, the same as a component that is not a
      // builder.
      if (composite != null && composite.TryGetValue(this.DisplayName, out value))
        return value;
      return null;
    }

    public override void ResetValue(object component)
    {
      var composite = component as global::Devart.Common.ConnectionStringBuilderBase;
      if (null != composite)
      {
        // Reset removes the key from the builder rather than writing a default value into it.
        composite.Remove(this.DisplayName);
        if (this.NotifyOnChange)
          this.OnValueChanged(composite);
      }
    }

    public override void SetValue(object component, object value)
    {
      var composite = component as global::Devart.Common.ConnectionStringBuilderBase;
      if (null == composite)
        return;
      // For string-typed properties an empty string is stored as null, so clearing a text box sets
      // the entry to null instead of "".
      if (PropertyType == typeof(string) && string.Empty.Equals(value))
        value = null;
      composite[DisplayName] = value;
      if (this.NotifyOnChange)
        this.OnValueChanged(composite);
    }

    /// <summary>
    /// No-op hook for subclasses; it runs after SetValue or ResetValue only when NotifyOnChange is
    /// true.
    /// </summary>
    protected virtual void OnValueChanged(global::Devart.Common.ConnectionStringBuilderBase composite)
    {}

    public override bool ShouldSerializeValue(object component)
    {
      var composite = component as global::Devart.Common.ConnectionStringBuilderBase;
      if (null != composite)
        return composite.ShouldSerialize(this.DisplayName);
      return false;
    }

    public override Type ComponentType
    {
      get
      {
        return this._componentType;
      }
    }

    public override bool IsReadOnly
    {
      get
      {
        return this._readOnly;
      }
    }

    public override Type PropertyType
    {
      get
      {
        return this._propertyType;
      }
    }

    /// <summary>
    /// False unless a caller sets it, so OnValueChanged stays silent by default.
    /// </summary>
    internal bool NotifyOnChange
    {
      get
      {
        return this._isSubscribed;
      }
      set
      {
        this._isSubscribed = value;
      }
    }

    /// <summary>
    /// Every value operation uses this as the builder key, not Name.
    /// </summary>
    public override string DisplayName
    {
      get
      {
        return this._displayName;
      }
    }
  }
}
