/*
 * Supplies the fixed color scheme for the query designer's diagram elements: tables, views,
 * procedures, functions, packages, containers, stamps, comments, selection and highlights. One
 * shared instance is created lazily by GetInstance, and the constructor is protected. Header
 * colors form gradients from a tinted start color to white. Body gradients reuse the header pair,
 * and table and view backgrounds are lighter versions of their header start colors, computed on
 * every read.
 */
using System.Drawing;
using System.Windows.Forms;

using Devart.Diagram;
using Devart.SytaTor;

using System.Xml.Serialization;

namespace LE4Z5dEDbWlUk7GVEO4
{
    /// <summary>
    /// Each property returns a constant, a system color or a value derived from another property;
    /// none of them stores state.
    /// </summary>
    internal class QueryDesignerVS2012Skin : Skin
    {
        /// <summary>
        /// Start of the table header gradient and also the base that TableBackgroundColor lightens.
        /// </summary>
        private static readonly Color TableHeaderColor = Color.FromArgb(216, 228, 248);
        private static readonly Color viewHeaderColor = Color.FromArgb(230, 240, 220);
        private static readonly Color procedureHeaderColor = Color.FromArgb(237, 218, 220);
        private static readonly Color functionHeaderColor = Color.FromArgb(222, 215, 239);
        private static readonly Color containerHeaderColor = Color.FromArgb(252, 250, 240);
        private static readonly Color highlightHeaderColor = Color.CornflowerBlue;
        private static readonly Color fontTableColor = Color.FromArgb(90, 90, 90);
        private static readonly Color createResponseColor = Color.Gray;

        private static readonly Color stampHeaderColorStart = Color.FromArgb(210, 219, 187);
        private static readonly Color stampHeaderColorEnd = Color.White;

        private static readonly Color stampProjectFieldColor = Color.FromArgb(241, 243, 233);
        private static readonly Color stampGridColor = Color.FromArgb(227, 227, 227);
        private static readonly Color stampElementColor = Color.FromArgb(248, 249, 242);
        private static readonly Color stampValueColor = Color.White;
        /// <summary>
        /// Taken from the system tooltip color, so unlike the fixed ARGB values around it, it
        /// follows the user's Windows color settings.
        /// </summary>
        private static readonly Color commentBackgroundColor = System.Drawing.SystemColors.Info;
        /// <summary>
        /// Comments on DDL get their own fixed background instead of the system tooltip color used
        /// for ordinary comments.
        /// </summary>
        private static readonly Color ddlCommentBackgroundColor = Color.FromArgb(241, 242, 247);

        /// <summary>
        /// Color of the Package header.
        /// </summary>
        private static readonly Color packageHeaderColor = Color.FromArgb(246, 129, 93);

        /// <summary>
        /// Null until the first GetInstance call.
        /// </summary>
        private static QueryDesignerVS2012Skin instance = null;

        /// <summary>
        /// Protected, so other code obtains the skin through GetInstance while subclasses can still
        /// construct their own.
        /// </summary>
        protected QueryDesignerVS2012Skin()
        {
        }
        
        public static QueryDesignerVS2012Skin GetInstance()
        {
            // The first call creates the instance; every later call returns that same object.
            if (instance == null)
            {
                instance = new QueryDesignerVS2012Skin();
            }

            return instance;
        }

        public override Color TableBackgroundColor
        {
            get
            {
                // Converts the header start color to HSL and raises its luminosity by 7 percent,
                // for example 0.9 becomes 0.963. Because it reads the virtual TableColorStart, a
                // subclass that changes the header color shifts the background with it.
                HslColor hsl = new HslColor(this.TableColorStart);
                hsl.Luminosity *= 1.07f;

                return hsl.ToColor();
            }
        }

        public override Color TableColorStart
        {
            get
            {
                return TableHeaderColor;
            }
        }

        public override Color TableColorEnd
        {
            get
            {
                return Color.White;
            }
        }

        /// <summary>
        /// Table bodies repeat the header gradient by reading the virtual header properties rather
        /// than the fields.
        /// </summary>
        public override Color TableBodyColorStart
        {
            get { return this.TableColorStart; }
        }

        public override Color TableBodyColorEnd
        {
            get { return this.TableColorEnd; }
        }

        public override Color CompartmentHeaderFontColor
        {
            get
            {
                return fontTableColor;
            }
        }

        public override Color ViewBackgroundColor
        {
            get
            {
                // Lightened from the view header color in the same way as the table background.
                HslColor hsl = new HslColor(this.ViewColorStart);
                hsl.Luminosity *= 1.07f;

                return hsl.ToColor();
            }
        }

        public override Color ViewColorStart
        {
            get
            {
                return viewHeaderColor;
            }

        }

        public override Color ViewColorEnd
        {
            get
            {
                return Color.White;
            }

        }

        /// <summary>
        /// View bodies repeat the view header gradient, as tables do.
        /// </summary>
        public override Color ViewBodyColorStart
        {
            get { return this.ViewColorStart; }
        }

        public override Color ViewBodyColorEnd
        {
            get { return this.ViewColorEnd; }
        }

        /// <summary>
        /// Always on for this skin, so containers are drawn with a gradient.
        /// </summary>
        public override bool UseGradientInContainer
        {
            get
            {
                return true;
            }
        }

        public override Color ContainerBackgroundColor
        {
            get
            {
                return containerHeaderColor;
            }
        }

        /// <summary>
        /// Procedures and functions each have their own header start color and fade to white.
        /// </summary>
        public override Color ProcedureColorStart
        {
            get
            {
                return procedureHeaderColor;
            }
        }

        public override Color ProcedureColorEnd
        {
            get
            {
                return Color.White;
            }
        }

        public override Color FunctionColorStart
        {
            get
            {
                return functionHeaderColor;
            }
        }

        public override Color FunctionColorEnd
        {
            get
            {
                return Color.White;
            }
        }

        /// <summary>
        /// The stamp header fades from its start color to white; the other stamp colors fill its
        /// project field, grid, elements and values.
        /// </summary>
        public override Color StampHeaderColorStart
        {
            get
            {
                return stampHeaderColorStart;
            }
        }

        public override Color StampHeaderColorEnd
        {
            get
            {
                return stampHeaderColorEnd;
            }
        }

        public override Color StampProjectFieldColor
        {
            get
            {
                return stampProjectFieldColor;
            }
        }

        public override Color StampGridColor
        {
            get
            {
                return stampGridColor;
            }
        }

        public override Color StampElementColor
        {
            get
            {
                return stampElementColor;
            }
        }

        public override Color StampValueColor
        {
            get
            {
                return stampValueColor;
            }
        }

        public override Color CommentBackgroundColor
        {
            get
            {
                return commentBackgroundColor;
            }
        }
        
        public override Color DdlCommentBackgroundColor
        {
            get
            {
                return ddlCommentBackgroundColor;
            }
        }

        /// <summary>
        /// Uses the base skin's default info color instead of a color defined by this skin.
        /// </summary>
        public override Color NoteColor
        {
            get
            {
                return Skin.DefaultInfoColor;
            }
        }

        public override Color PackageColorStart
        {
            get
            {
                return packageHeaderColor;
            }
        }

        public override Color PackageColorEnd
        {
            get
            {
                return Color.White;
            }
        }

        /// <summary>
        /// Hard-coded to the same value as highlightHeaderColor; changing that field changes
        /// RelationHighlightColor but not the selection color.
        /// </summary>
        public override Color SelectionColor
        {
            get
            {
                return Color.CornflowerBlue;
            }
        }

        public override Color RelationHighlightColor
        {
            get
            {
                return highlightHeaderColor;
            }
        }

        /// <summary>
        /// A plain blue, separate from the cornflower blue used for relation highlights and
        /// selection.
        /// </summary>
        public override Color HighlightColor
        {
            get
            {
                return Color.Blue;
            }
        }
        /// <summary>
        /// Reads the gray createResponseColor field.
        /// </summary>
        public override Color CreateResponseColor
        {
            get
            {
                return createResponseColor;
            }
        }
    }
}
