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
        Tables = 0x0001,
        /// <summary>
        /// Views
        /// </summary>
        Views = 0x0002,
        /// <summary>
        /// Procedures
        /// </summary>
        Procedures = 0x0004,
        /// <summary>
        /// Functions
        /// </summary>
        Functions = 0x0008,
    };
}
