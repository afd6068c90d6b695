// Stand-in for Xamarin.Forms: value types and enums (Color, Thickness, GridLength, LayoutOptions...).
using System;
using System.Globalization;
using System.Reflection;

namespace Xamarin.Forms
{
    public struct Color : IEquatable<Color>
    {
        readonly bool isDefault;

        public Color(double r, double g, double b, double a)
        {
            R = Clamp(r); G = Clamp(g); B = Clamp(b); A = Clamp(a);
            isDefault = false;
        }

        Color(bool isDefault) { R = G = B = A = -1; this.isDefault = isDefault; }

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        static double Clamp(double v) => v < 0 ? 0 : v > 1 ? 1 : v;

        public static Color Default => new Color(true);
        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color Black = FromRgb(0, 0, 0);
        public static readonly Color White = FromRgb(255, 255, 255);
        public static readonly Color Red = FromRgb(255, 0, 0);
        public static readonly Color Gray = FromRgb(128, 128, 128);
        public static readonly Color Yellow = FromRgb(255, 255, 0);

        public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        public static Color FromRgba(double r, double g, double b, double a) => new Color(r, g, b, a);

        // #RGB, #ARGB, #RRGGBB, #AARRGGBB (the '#' is optional); anything else gives Color.Default, as in Xamarin.Forms.
        public static Color FromHex(string hex)
        {
            if (hex == null) return Default;
            var h = hex.Trim().TrimStart('#');
            if (h.Length == 3 || h.Length == 4)
            {
                var expanded = "";
                foreach (var c in h) expanded += new string(c, 2);
                h = expanded;
            }
            if ((h.Length != 6 && h.Length != 8) || !uint.TryParse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v)) return Default;
            var a = h.Length == 8 ? (int)(v >> 24) & 0xff : 255;
            return FromRgba((int)(v >> 16) & 0xff, (int)(v >> 8) & 0xff, (int)v & 0xff, a);
        }

        // A hex value or a colour name ("White"); used when a string reaches a Color property.
        internal static Color Parse(string value)
        {
            value = value?.Trim();
            if (string.IsNullOrEmpty(value)) return Default;
            if (value.StartsWith("#")) return FromHex(value);
            // Only the few colours declared in this struct are found by name, so a name that
            // Xamarin.Forms knows, such as Blue, throws FormatException here. Forms such as
            // rgb(...) are not parsed either, though Xamarin.Forms' colour converter accepts them.
            var field = typeof(Color).GetField(value, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (field != null && field.FieldType == typeof(Color)) return (Color)field.GetValue(null);
            if (string.Equals(value, nameof(Default), StringComparison.OrdinalIgnoreCase)) return Default;
            throw new FormatException($"Cannot convert \"{value}\" into Xamarin.Forms.Color");
        }

        public bool Equals(Color other) => isDefault == other.isDefault && R == other.R && G == other.G && B == other.B && A == other.A;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => (R, G, B, A, isDefault).GetHashCode();
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
    }

    public struct Thickness : IEquatable<Thickness>
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);

        /// <summary>
        /// Thickness here has only Equals. Xamarin.Forms also defines == and != for it, so
        /// comparisons written with == compile only against the real type.
        /// </summary>
        public bool Equals(Thickness o) => Left == o.Left && Top == o.Top && Right == o.Right && Bottom == o.Bottom;
        public override bool Equals(object obj) => obj is Thickness t && Equals(t);
        public override int GetHashCode() => (Left, Top, Right, Bottom).GetHashCode();
    }

    public struct CornerRadius : IEquatable<CornerRadius>
    {
        public CornerRadius(double uniformRadius) : this(uniformRadius, uniformRadius, uniformRadius, uniformRadius) { }
        public CornerRadius(double topLeft, double topRight, double bottomLeft, double bottomRight)
        {
            TopLeft = topLeft; TopRight = topRight; BottomLeft = bottomLeft; BottomRight = bottomRight;
        }

        public double TopLeft { get; }
        public double TopRight { get; }
        public double BottomLeft { get; }
        public double BottomRight { get; }

        public static implicit operator CornerRadius(double uniformRadius) => new CornerRadius(uniformRadius);

        public bool Equals(CornerRadius o) => TopLeft == o.TopLeft && TopRight == o.TopRight && BottomLeft == o.BottomLeft && BottomRight == o.BottomRight;
        public override bool Equals(object obj) => obj is CornerRadius c && Equals(c);
        public override int GetHashCode() => (TopLeft, TopRight, BottomLeft, BottomRight).GetHashCode();
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength : IEquatable<GridLength>
    {
        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
        public static GridLength Star => new GridLength(1, GridUnitType.Star);

        public GridLength(double value) : this(value, GridUnitType.Absolute) { }

        /// <summary>
        /// Neither the value nor the type is checked here. Xamarin.Forms throws ArgumentException
        /// for a negative or NaN value.
        /// </summary>
        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; }
        public GridUnitType GridUnitType { get; }

        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);

        public bool Equals(GridLength o) => Value == o.Value && GridUnitType == o.GridUnitType;
        public override bool Equals(object obj) => obj is GridLength g && Equals(g);
        public override int GetHashCode() => (Value, GridUnitType).GetHashCode();
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions : IEquatable<LayoutOptions>
    {
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);

        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }

        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }

        public bool Equals(LayoutOptions o) => Alignment == o.Alignment && Expands == o.Expands;
        public override bool Equals(object obj) => obj is LayoutOptions l && Equals(l);
        public override int GetHashCode() => (Alignment, Expands).GetHashCode();
    }

    public enum Aspect { AspectFit, AspectFill }
    public enum TextAlignment { Start, Center, End }
    /// <summary>
    /// Only some members of this enum exist here, so the numbers differ: TailTruncation is 2 here
    /// but 4 in Xamarin.Forms, which also has CharacterWrap, HeadTruncation and MiddleTruncation.
    /// </summary>
    public enum LineBreakMode { NoWrap, WordWrap, TailTruncation }
    [Flags] public enum FontAttributes { None = 0, Bold = 1 }
    /// <summary>
    /// Xamarin.Forms also has Lowercase before Uppercase, so Uppercase is 2 here but 3 there.
    /// </summary>
    public enum TextTransform { None, Default, Uppercase }
    public enum TextType { Text, Html }
    [Flags] public enum TextDecorations { None = 0, Underline = 1 }
    public enum StackOrientation { Vertical, Horizontal }
    /// <summary>
    /// Xamarin.Forms has Always between Default and Never, so Never is 1 here but 2 there.
    /// </summary>
    public enum ScrollBarVisibility { Default, Never }
    /// <summary>
    /// Xamarin.Forms also has Horizontal and Both, so Neither is 1 here but 3 there.
    /// </summary>
    public enum ScrollOrientation { Vertical, Neither }
    public enum SelectionMode { None }
    public enum ItemsLayoutOrientation { Vertical, Horizontal }
    public enum ItemSizingStrategy { MeasureAllItems }
    public enum EditorAutoSizeOption { Disabled = 0, TextChanges = 1 }
    public enum ReturnType { Default, Done }
    /// <summary>
    /// Xamarin.Forms also has ColumnReverse and RowReverse, so Row is 1 here but 2 there.
    /// </summary>
    public enum FlexDirection { Column, Row }

    public class Keyboard
    {
        Keyboard() { }

        public static Keyboard Default { get; } = new Keyboard();
        public static Keyboard Text { get; } = new Keyboard();
        public static Keyboard Numeric { get; } = new Keyboard();
        public static Keyboard Email { get; } = new Keyboard();
        public static Keyboard Telephone { get; } = new Keyboard();
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) => Name = name;
        public string Name { get; }
    }
}
