/*
 * Declares an internal contract that exposes ten text values through parameterless methods, with
 * Region the only one that also has a setter.
 */
using System;
using System.Runtime.CompilerServices;

namespace App.Configuration
{
    internal interface ITextValues
    {
        /// <summary>
        /// Each member carries SpecialName, which marks its name as special to compilers and tools.
        /// </summary>
        [SpecialName]
        string Label();

        [SpecialName]
        string Code();

        [SpecialName]
        string Tag();

        [SpecialName]
        string Owner();

        [SpecialName]
        string Region();

        /// <summary>
        /// Pairs with Region, so implementers must let callers replace that value as well as read
        /// it.
        /// </summary>
        [SpecialName]
        void SetRegion(string value);

        [SpecialName]
        string Locale();

        [SpecialName]
        string Version();

        [SpecialName]
        string Signature();

        [SpecialName]
        string Token();

        [SpecialName]
        string Description();
    }
}
