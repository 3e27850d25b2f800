/*
 * Supplies the fixed colours of a pastel diagram skin for tables, views, procedures, functions,
 * packages, containers, the stamp, comments and highlighting. Most colours come from static
 * read-only fields set once at type initialisation. In value, each End gradient colour equals its
 * Start colour, so those gradients draw as one flat colour. Only the table and view background
 * colours are computed, on each read, by lightening the header colour in HSL space. Callers get
 * the one shared object through GetInstance, because the constructor is private.
 */
using System.Drawing;
using Devart.SytaTor;
using Devart.Diagram;

namespace DiagramSkins
{
	internal class PastelSkin : Skin
	{
		private static readonly Color tableColor = Color.FromArgb(225, 225, 225);
		private static readonly Color viewColor = Color.FromArgb(230, 240, 220);
		private static readonly Color viewBodyColor = Color.FromArgb(244, 249, 240);

		private static readonly Color procedureColor = Color.FromArgb(246, 237, 238);

		private static readonly Color functionColor = Color.FromArgb(239, 235, 247);
		private static readonly Color containerBackgroundColor = Color.FromArgb(252, 250, 240);
		private static readonly Color relationHighlightColor = Color.CornflowerBlue;
		private static readonly Color createResponseColor = Color.Gray;

		private static readonly Color stampHeaderColorStart = Color.FromArgb(230, 235, 217);
		/// <summary>
		/// This holds the same RGB as the start colour, so the stamp header gradient is flat even
		/// though it uses two fields.
		/// </summary>
		private static readonly Color stampHeaderColorEnd = Color.FromArgb(230, 235, 217);
		private static readonly Color stampProjectFieldColor = Color.FromArgb(241, 243, 233);
		private static readonly Color stampGridColor = Color.FromArgb(227, 227, 227);
		private static readonly Color stampElementColor = Color.FromArgb(248, 249, 242);
		private static readonly Color stampValueColor = Color.White;
		/// <summary>
		/// This colour is taken from the system palette and not from a fixed RGB value.
		/// </summary>
		private static readonly Color commentBackgroundColor = SystemColors.Info;
		private static readonly Color ddlCommentBackgroundColor = Color.FromArgb(241, 242, 247);
		private static readonly Color packageColor = Color.FromArgb(240, 235, 240);

		/// <summary>
		/// This is created on the first GetInstance call and returned on every later call.
		/// </summary>
		private static PastelSkin instance;

		private PastelSkin()
		{
		}

		public static PastelSkin GetInstance()
		{
			if (instance == null)
			{
				instance = new PastelSkin();
			}
			return instance;
		}

		public override Color TableBackgroundColor
		{
			get
			{
				// This reads TableColorStart through the property, so an override of that property
				// also changes this background.
				var color = new HslColor(TableColorStart);
				// Multiplying by 1.07 makes the background about 7 percent lighter than the
				// header. A new HslColor is built on every read, and nothing is cached.
				color.Luminosity = color.Luminosity * 1.07f;
				return color.ToColor();
			}
		}
		public override Color TableColorStart
		{
			get { return tableColor; }
		}
		public override Color TableColorEnd
		{
			get { return TableColorStart; }
		}
		public override Color TableBodyColorStart
		{
			get { return Color.White; }
		}
		public override Color TableBodyColorEnd
		{
			get { return TableBodyColorStart; }
		}
		public override Color TableBorderColor
		{
			get { return Color.Black; }
		}
		public override Color CompartmentHeaderFontColor
		{
			get { return Color.Black; }
		}
		public override Color ViewBackgroundColor
		{
			get
			{
				// Unlike the table case, this uses the field directly, so the ViewColorStart
				// property does not affect this result.
				var color = new HslColor(viewColor);
				color.Luminosity = color.Luminosity * 1.07f;
				return color.ToColor();
			}
		}
		public override Color ViewColorStart
		{
			get { return viewColor; }
		}
		public override Color ViewColorEnd
		{
			get { return ViewColorStart; }
		}
		public override Color ViewBodyColorStart
		{
			get { return viewBodyColor; }
		}
		public override Color ViewBodyColorEnd
		{
			get { return ViewBodyColorStart; }
		}
		public override Color ViewBorderColor
		{
			get { return Color.Black; }
		}
		/// <summary>
		/// Gradients are turned off for containers, so they use ContainerBackgroundColor alone.
		/// </summary>
		public override bool UseGradientInContainer
		{
			get { return false; }
		}
		public override Color ContainerBackgroundColor
		{
			get { return containerBackgroundColor; }
		}
		public override Color ProcedureColorStart
		{
			get { return procedureColor; }
		}
		public override Color ProcedureColorEnd
		{
			get { return procedureColor; }
		}
		public override Color FunctionColorStart
		{
			get { return functionColor; }
		}
		public override Color FunctionColorEnd
		{
			get { return functionColor; }
		}
		public override Color StampHeaderColorStart
		{
			get { return stampHeaderColorStart; }
		}
		public override Color StampHeaderColorEnd
		{
			get { return stampHeaderColorEnd; }
		}
		public override Color StampProjectFieldColor
		{
			get { return stampProjectFieldColor; }
		}
		public override Color StampGridColor
		{
			get { return stampGridColor; }
		}
		public override Color StampElementColor
		{
			get { return stampElementColor; }
		}
		public override Color StampValueColor
		{
			get { return stampValueColor; }
		}
		public override Color CommentBackgroundColor
		{
			get { return commentBackgroundColor; }
		}
		public override Color DdlCommentBackgroundColor
		{
			get { return ddlCommentBackgroundColor; }
		}
		public override Color NoteColor
		{
			// Notes take the base skin's DefaultInfoColor rather than commentBackgroundColor, so
			// notes and comments can differ.
			get { return DefaultInfoColor; }
		}
		public override Color PackageColorStart
		{
			get { return packageColor; }
		}
		public override Color PackageColorEnd
		{
			get { return packageColor; }
		}
		public override Color SelectionColor
		{
			// This is the same colour as relationHighlightColor, but it is returned directly
			// rather than through that field.
			get { return Color.CornflowerBlue; }
		}
		public override Color RelationHighlightColor
		{
			get { return relationHighlightColor; }
		}
		public override Color HighlightColor
		{
			get { return Color.Blue; }
		}
		public override Color CreateResponseColor
		{
			get { return createResponseColor; }
		}
	}
}
