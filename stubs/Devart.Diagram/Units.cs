// Stand-in for the Devart.Diagram engine's measures (Dimension, units, PointD, SizeD, RectangleD): values in a unit, converted through pixels at 96 dots an inch.
using System;
using System.Globalization;

namespace Devart.Diagram
{
    public abstract class MeasurementUnit
    {
        /// <summary>Pixels in one of this unit.</summary>
        public abstract double PixelsPerUnit { get; }
        public override bool Equals(object obj) { return obj != null && obj.GetType() == GetType(); }
        public override int GetHashCode() { return GetType().GetHashCode(); }
    }

    public class PixelUnit : MeasurementUnit { public override double PixelsPerUnit => 1; }
    public class HundredthOfInchUnit : MeasurementUnit { public override double PixelsPerUnit => 0.96; }
    public class MillimeterUnit : MeasurementUnit { public override double PixelsPerUnit => 96 / 25.4; }

    public static class MeasurementUnits
    {
        public static readonly MeasurementUnit PixelUnit = new PixelUnit();
        public static readonly MeasurementUnit HundredthOfInchUnit = new HundredthOfInchUnit();
        public static readonly MeasurementUnit MillimeterUnit = new MillimeterUnit();
    }

    /// <summary>Turns measures into device pixels at a scale (the diagram's zoom).</summary>
    public class MeasureConverter
    {
        public double Scale { get; set; } = 1;
        public float ToPixels(Dimension d) { return (float)(d.ToPixels() * Scale); }
        public double FromPixels(float pixels) { return pixels / Scale; }
    }

    public struct Dimension : IEquatable<Dimension>
    {
        private readonly MeasurementUnit unit;
        public Dimension(double value, MeasurementUnit unit) { Value = value; this.unit = unit; }
        public Dimension(double value) : this(value, MeasurementUnits.PixelUnit) { }
        public bool IsEmpty => Value == 0;
        public double Value { get; }
        public MeasurementUnit Unit => unit ?? MeasurementUnits.PixelUnit;
        public double ToPixels() { return Value * Unit.PixelsPerUnit; }
        public Dimension ConvertToUnit(MeasurementUnit target) { return new Dimension(ToPixels() / target.PixelsPerUnit, target); }
        public static readonly Dimension Empty = new Dimension(0);
        public float ToFloat(MeasureConverter converter) { return converter == null ? (float)ToPixels() : converter.ToPixels(this); }
        public bool Equals(Dimension other) { return ToPixels() == other.ToPixels(); }
        public override bool Equals(object obj) { return obj is Dimension d && Equals(d); }
        public override int GetHashCode() { return ToPixels().GetHashCode(); }
        public static bool operator ==(Dimension a, Dimension b) { return a.Equals(b); }
        public static bool operator !=(Dimension a, Dimension b) { return !a.Equals(b); }
        public static implicit operator Dimension(double pixels) { return new Dimension(pixels); }
        public static Dimension operator +(Dimension a, Dimension b) { return new Dimension(a.ToPixels() + b.ToPixels()); }
        public static Dimension operator -(Dimension a, Dimension b) { return new Dimension(a.ToPixels() - b.ToPixels()); }
        public static Dimension operator /(Dimension a, double divisor) { return new Dimension(a.ToPixels() / divisor); }
        public static Dimension operator *(Dimension a, double factor) { return new Dimension(a.ToPixels() * factor); }
        public static bool operator <(Dimension a, Dimension b) { return a.ToPixels() < b.ToPixels(); }
        public static bool operator >(Dimension a, Dimension b) { return a.ToPixels() > b.ToPixels(); }
        public static bool operator <=(Dimension a, Dimension b) { return a.ToPixels() <= b.ToPixels(); }
        public static bool operator >=(Dimension a, Dimension b) { return a.ToPixels() >= b.ToPixels(); }
        public static Dimension Min(Dimension a, Dimension b) { return a.ToPixels() <= b.ToPixels() ? a : b; }
        public static Dimension Max(Dimension a, Dimension b) { return a.ToPixels() >= b.ToPixels() ? a : b; }
        public override string ToString() { return Value.ToString(CultureInfo.InvariantCulture); }
    }

    public struct PointD
    {
        public static readonly PointD Empty = new PointD();
        private bool set;
        public PointD(double x, double y) : this(x, y, MeasurementUnits.PixelUnit) { }
        public PointD(double x, double y, MeasurementUnit unit) { X = new Dimension(x, unit); Y = new Dimension(y, unit); set = true; }
        public PointD(Dimension x, Dimension y) { X = x; Y = y; set = true; }
        public PointD(System.Drawing.PointF point, MeasurementUnit unit) : this(point.X, point.Y, unit) { }
        public Dimension X { get; set; }
        public Dimension Y { get; set; }
        public double XValue => X.ToPixels();
        public double YValue => Y.ToPixels();
        public bool IsEmpty => !set;
        public System.Drawing.PointF ToPointF() { return new System.Drawing.PointF((float)XValue, (float)YValue); }
        public System.Drawing.PointF ToPointF(MeasurementUnit unit) { return new System.Drawing.PointF((float)(XValue / unit.PixelsPerUnit), (float)(YValue / unit.PixelsPerUnit)); }
        public System.Drawing.PointF ToPointF(MeasureConverter converter) { return new System.Drawing.PointF(X.ToFloat(converter), Y.ToFloat(converter)); }
        public static PointD operator +(PointD a, PointD b) { return new PointD(a.XValue + b.XValue, a.YValue + b.YValue); }
        public static PointD operator -(PointD a, PointD b) { return new PointD(a.XValue - b.XValue, a.YValue - b.YValue); }
        public static PointD operator +(PointD a, SizeD b) { return new PointD(a.XValue + b.WidthValue, a.YValue + b.HeightValue); }
        public static bool operator ==(PointD a, PointD b) { return a.IsEmpty == b.IsEmpty && a.XValue == b.XValue && a.YValue == b.YValue; }
        public static bool operator !=(PointD a, PointD b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is PointD p && this == p; }
        public override int GetHashCode() { return XValue.GetHashCode() ^ YValue.GetHashCode(); }
        public override string ToString() { return XValue.ToString(CultureInfo.InvariantCulture) + ";" + YValue.ToString(CultureInfo.InvariantCulture); }
    }

    public struct SizeD
    {
        public static readonly SizeD Empty = new SizeD();
        public SizeD(double width, double height) : this(width, height, MeasurementUnits.PixelUnit) { }
        public SizeD(double width, double height, MeasurementUnit unit) { Width = new Dimension(width, unit); Height = new Dimension(height, unit); }
        public SizeD(Dimension width, Dimension height) { Width = width; Height = height; }
        public SizeD(System.Drawing.SizeF size, MeasurementUnit unit) : this(size.Width, size.Height, unit) { }
        public Dimension Width { get; set; }
        public Dimension Height { get; set; }
        public double WidthValue => Width.ToPixels();
        public double HeightValue => Height.ToPixels();
        public bool IsEmpty => WidthValue == 0 && HeightValue == 0;
        public static SizeD operator +(SizeD a, SizeD b) { return new SizeD(a.WidthValue + b.WidthValue, a.HeightValue + b.HeightValue); }
        public static SizeD operator -(SizeD a, SizeD b) { return new SizeD(a.WidthValue - b.WidthValue, a.HeightValue - b.HeightValue); }
        public static bool operator ==(SizeD a, SizeD b) { return a.WidthValue == b.WidthValue && a.HeightValue == b.HeightValue; }
        public static bool operator !=(SizeD a, SizeD b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is SizeD s && this == s; }
        public override int GetHashCode() { return WidthValue.GetHashCode() ^ HeightValue.GetHashCode(); }
        public System.Drawing.SizeF ToSizeF(MeasurementUnit unit) { return new System.Drawing.SizeF((float)(WidthValue / unit.PixelsPerUnit), (float)(HeightValue / unit.PixelsPerUnit)); }
        public System.Drawing.SizeF ToSizeF(MeasureConverter converter) { return new System.Drawing.SizeF(Width.ToFloat(converter), Height.ToFloat(converter)); }
        public override string ToString() { return WidthValue.ToString(CultureInfo.InvariantCulture) + "x" + HeightValue.ToString(CultureInfo.InvariantCulture); }
    }

    public struct RectangleD
    {
        public static readonly RectangleD Empty = new RectangleD();
        public RectangleD(PointD location, SizeD size) { Location = location; Size = size; }
        public RectangleD(double left, double top, double width, double height) : this(new PointD(left, top), new SizeD(width, height)) { }
        public PointD Location { get; set; }
        public SizeD Size { get; set; }
        public double Left => Location.XValue;
        public double Top => Location.YValue;
        public double Width => Size.WidthValue;
        public double Height => Size.HeightValue;
        public double Right => Left + Width;
        public double Bottom => Top + Height;
        public bool IsEmpty => Width <= 0 || Height <= 0;
        public bool Contains(PointD p) { return p.XValue >= Left && p.XValue <= Right && p.YValue >= Top && p.YValue <= Bottom; }
        public static RectangleD Union(RectangleD a, RectangleD b)
        {
            if (a.IsEmpty) return b;
            if (b.IsEmpty) return a;
            double l = Math.Min(a.Left, b.Left), t = Math.Min(a.Top, b.Top);
            return new RectangleD(l, t, Math.Max(a.Right, b.Right) - l, Math.Max(a.Bottom, b.Bottom) - t);
        }
        public System.Drawing.RectangleF ToRectangleF() { return new System.Drawing.RectangleF((float)Left, (float)Top, (float)Width, (float)Height); }
    }
}
