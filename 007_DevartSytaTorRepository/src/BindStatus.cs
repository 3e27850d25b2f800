using System;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;

namespace Devart.SytaTor.Repository
{
    /// <summary>
    /// Defines flags indicating the relationship between public model and value obtained from specific choice.
    /// </summary>
    [Flags()]
    public enum BindStatus : byte
    {
        /// <summary>
        /// Reference should be assigned on previous choice value.
        /// </summary>
        Parent = 0x01,
        
        /// <summary>
        /// Reference should be assigned on choice value.
        /// </summary>
        Target = 0x02
    }
}
