using System;
using System.Collections;

namespace Devart.SytaTor.Controls
{
    /// <summary>
    /// Provides data for the DatabasesGetter property of a listbox control
    /// </summary>
    public delegate ICollection DatabasesGetter(bool force);

    /// <summary>
    /// Available types for list
    /// </summary>
    [Flags]
    public enum ListContentTypes
    {
        /// <summary>
        /// Tables
        /// </summary>
        Table = 0x0001,
        /// <summary>
        /// Views
        /// </summary>
        View = 0x0002,
        /// <summary>
        /// Procedures
        /// </summary>
        Procedure = 0x0004,
        /// <summary>
        /// Functions
        /// </summary>
        Function = 0x0008,
    };
}
