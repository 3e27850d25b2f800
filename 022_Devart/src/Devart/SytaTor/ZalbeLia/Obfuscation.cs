/*
 * Declares an internal sealed marker attribute with two public flags, Exclude and ApplyToMembers,
 * that can be applied to types, members, interfaces and delegates and is left out of code
 * coverage, along with a public Mark class whose SomeMethod only increments an internal counter.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Devart.SytaTor.ZalbeLia
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum
                    | AttributeTargets.Constructor | AttributeTargets.Method
                    | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event
                    | AttributeTargets.Interface | AttributeTargets.Delegate)]
    [SuppressMessage("Microsoft.Maintainability", "CA1813:AvoidUnsealedAttributes", Justification = "Obfuscation")]
    [ExcludeFromCodeCoverage]
    internal sealed class ObfuscationMarkAttribute : Attribute
    {
        public bool Exclude;
        public bool ApplyToMembers;
    }
}

namespace Devart.SytaTor.ZalbeLia.Obfuscation
{
    public class Mark
    {
        internal int _count;
        public void SomeMethod()
        {
            ++_count;
        }
    }
}
