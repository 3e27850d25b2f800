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
        Target = 0x02,

        /// <summary>
        /// The resolver found the parent itself (an extended property's owner).
        /// </summary>
        ParentResolved = 0x04,

        /// <summary>
        /// The model was handed on to the object it names (a permission to its grantee).
        /// </summary>
        StatusChanged = 0x08,

        /// <summary>
        /// The model was added to the dependencies of its target (a trigger of a table).
        /// </summary>
        DependenciesAdded = 0x10,
        DependenciesAreSet = DependenciesAdded
    }
}
