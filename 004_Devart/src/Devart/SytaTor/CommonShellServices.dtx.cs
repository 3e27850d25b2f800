using System;
using System.Drawing;

namespace Devart.SytaTor
{
    #region Enums

#if QUERYBUILDER_QUALIFICATION_COPY // 023's QualificationType (same values) is the one built
    /// <summary>
    /// The statement qualification mode.
    /// </summary>
    public enum QualificationType
    {
        /// <summary>
        /// How far names are qualified in generated statements, from table up to database.
        /// </summary>
        AppendTable,
        AppendSchema,
        AppendDatabase
    }

#endif
    /// <summary>
    /// The statement quotation mode.
    /// </summary>
    public enum QuotationType
    {
        /// <summary>
        /// When identifiers are quoted; WhenConcursWithKeyword quotes names that match a keyword.
        /// </summary>
        WhenRequired,
        Always,
        WhenConcursWithKeyword
    }

    #endregion
}

namespace Devart.SytaTor.Diagram.Theme
{
    /// <summary>
    /// Colors and font of a diagram, plus per-element settings looked up by name or by type.
    /// </summary>
    public interface IDiagramTheme {
        Font Font { get; }
        Color BackColor { get; }
        Color ForeColor { get; }
        Color GridColor { get; }
        Color SelectionBackColor { get; }
        Color SelectionBorderColor { get; }
        float SelectionBorderWidth { get; }
        Color ShadowColor { get; }

        IThemeElement GetElement(string name);
        IThemeElement GetElement(Type type);
    }
    public interface IThemeElement : IDisposable, Devart.Shell.ISkinable {
        Color BackColor { get; }
        Color ForeColor { get; }
    }
}
