/*
 * Abstract base for named nodes; each subclass reports its kind through Type, and Name shows
 * read-only in property grids.
 */
using System;
using System.ComponentModel;
using Devart.SSIS;

namespace Devart.SSIS.Common.Design
{
    internal abstract class DbNode
    {
        public abstract NodeKind Type { get; }

        [ReadOnly(true)]
        public string Name { get; set; }
    }
}
