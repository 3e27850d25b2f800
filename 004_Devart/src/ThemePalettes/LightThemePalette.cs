/*
 * Light theme palette that returns fixed table colours, a WhiteSmoke body for tables and views, no
 * header hover, and Tahoma fonts. The colour and fonts live in static readonly fields, so every
 * caller gets the same objects. GetInstance hands out a single shared instance.
 */
using System.Drawing;
using RmT2BxfATbcaOUaOIY;
using System.Runtime.CompilerServices;

namespace ThemePalettes
{
	internal class LightThemePalette : ThemePalette
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public LightThemePalette()
		{
		}

		[SpecialName]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static LightThemePalette GetInstance()
		{
			// The instance is created on the first call and that same object is returned
			// afterwards.
			return instance ?? (instance = new LightThemePalette());
		}

		public override Color TableColorStart
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return LightThemePalette.tableColorStart;
			}
		}

		public override Color TableBodyColorStart
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Start and end are the same colour, so any gradient between them shows no change.
				return Color.WhiteSmoke;
			}
		}

		public override Color TableBodyColorEnd
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Color.WhiteSmoke;
			}
		}

		public override Color ViewBodyColorStart
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Views use the same flat WhiteSmoke body as tables.
				return Color.WhiteSmoke;
			}
		}

		public override Color ViewBodyColorEnd
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Color.WhiteSmoke;
			}
		}

		public override bool HoverHeader
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return false;
			}
		}

		public override Font TitleFont
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return LightThemePalette.titleFont;
			}
		}

		public override Font NullableFont
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return LightThemePalette.nullableFont;
			}
		}

		public override Font NotNullableFont
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return LightThemePalette.notNullableFont;
			}
		}

        private static LightThemePalette instance;

        private static readonly Color tableColorStart = Color.FromArgb(202, 216, 253);

        /// <summary>
        /// With no unit given, this title font is 10 in the Font class's default unit, which is
        /// points.
        /// </summary>
        private static readonly Font titleFont = new Font("Tahoma", 10f);

        /// <summary>
        /// The nullable and not-nullable fonts share face, size and unit and differ only in being
        /// italic or regular.
        /// </summary>
        private static readonly Font nullableFont = new Font("Tahoma", 8.25f, FontStyle.Italic, GraphicsUnit.Point);

        private static readonly Font notNullableFont = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point);
	}
}
