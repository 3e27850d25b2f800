/*
 * Holds two separate helpers. One is a line segment stored as two points, with its size derived
 * from them. The other is a property descriptor that reads and writes values in a PropertyBag
 * keyed by the property's display name rather than its member name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace VelneNo.Common
{
  internal class LineSegment : GeometryBase
  {
    /// <summary>
    /// Point is a struct, so Start() and End() return copies; changing a returned point does not
    /// move the segment.
    /// </summary>
    private Point FStart;
    private Point FEnd;

    public LineSegment()
    {
    }

    public LineSegment(Point start, Point end)
    {
      FStart = start;
      FEnd = end;
    }

    public LineSegment(int xStart, int yStart, int xEnd, int yEnd)
    {
      FStart = new Point(xStart, yStart);
      FEnd = new Point(xEnd, yEnd);
    }

    public Point Start() { return FStart; }
    public void SetStart(Point value) { FStart = value; }
    public Point End() { return FEnd; }
    public void SetEnd(Point value) { FEnd = value; }
    /// <summary>
    /// Size is End minus Start and may be negative: start (2,3) with end (7,2) gives (5,-1).
    /// </summary>
    public Size Size() { return new Size(FEnd.X - FStart.X, FEnd.Y - FStart.Y); }
    /// <summary>
    /// Keeps Start fixed and moves End: start (2,3) with size (5,-1) sets end to (7,2). Assigning
    /// FEnd.X works because FEnd is a field, not a returned copy.
    /// </summary>
    public void SetSize(Size value) { FEnd.X = FStart.X + value.Width; FEnd.Y = FStart.Y + value.Height; }
    /// <summary>
    /// True when Start has the larger Y, or the same Y and an X not less than End's. (5,1)→(2,1) is
    /// reversed, and so is a zero-length segment such as (1,1)→(1,1).
    /// </summary>
    public bool IsReversed() { return FStart.Y > FEnd.Y || (FStart.Y == FEnd.Y && FStart.X >= FEnd.X); }
  }
}



namespace Devart.Common.Devart.Data266441
{
  internal class NamedPropertyDescriptor : PropertyDescriptor
  {
    private Type FComponentType;
    private Type FPropertyType;
    private bool FIsReadOnly;
    private bool FModified;
    /// <summary>
    /// Every bag lookup below uses this display name, so two descriptors with the same display name
    /// share one bag entry.
    /// </summary>
    private string FDisplayName;

    public NamedPropertyDescriptor(string memberName, Type componentType, Type propertyType, bool isReadOnly, Attribute[] attributes)
      : base(memberName, attributes)
    {
      FComponentType = componentType;
      FPropertyType = propertyType;
      FIsReadOnly = isReadOnly;
      // Defaults to the base display name. The first DisplayNameAttribute in attributes overrides
      // it, and any later ones are ignored.
      FDisplayName = base.DisplayName;
      for (int i = 0; i < attributes.Length; i++)
      {
        Attribute attribute = attributes[i];
        if (attribute is DisplayNameAttribute)
        {
          FDisplayName = ((DisplayNameAttribute)attribute).DisplayName;
          break;
        }
      }
    }

    public override bool CanResetValue(object component)
    {
      // A component is resettable exactly when the bag reports that the entry should be
      // serialized; other component types are never resettable.
      PropertyBag p = component as PropertyBag;
      if (p != null)
      {
        return p.ShouldSerialize(DisplayName);
      }
      return false;
    }

    public override object GetValue(object component)
    {
      PropertyBag p = component as PropertyBag;
      object value;
      if (p != null && p.TryGetValue(this.DisplayName, out value))
        return value;
      return null;
    }

    public override void ResetValue(object component)
    {
      PropertyBag p = component as PropertyBag;
      if (p != null)
      {
        // Removes the entry keyed by display name; SaveComponent runs only when the dirty flag is
        // set.
        p.Remove(DisplayName);
        if (this.IsDirty())
          SaveComponent(p);
      }
    }

    public override void SetValue(object component, object value)
    {
      PropertyBag p = component as PropertyBag;
      if (p == null)
        return;

      // For string properties an empty string is stored as null, so "" and an unset value end up
      // the same.
      if (PropertyType == typeof(string) && String.Empty.Equals(value))
        value = null;
      p[DisplayName] = value;
      if (IsDirty())
        SaveComponent(p);
    }

    /// <summary>
    /// A hook for subclasses; it does nothing here and is called only while IsDirty is true.
    /// </summary>
    protected virtual void SaveComponent(PropertyBag p)
    {
    }

    public override bool ShouldSerializeValue(object component)
    {
      PropertyBag p = component as PropertyBag;
      if (p != null)
        return p.ShouldSerialize(DisplayName);
      return false;
    }

    public override Type ComponentType { get { return FComponentType; } }
    public override bool IsReadOnly { get { return FIsReadOnly; } }
    public override Type PropertyType { get { return FPropertyType; } }
    /// <summary>
    /// Nothing in this class sets the flag, so it stays false until SetDirty(true) is called.
    /// </summary>
    internal bool IsDirty() { return this.FModified; }
    internal void SetDirty(bool value) { this.FModified = value; }
    public override string DisplayName { get { return FDisplayName; } }
  }
}
