using System;

namespace Devart.SytaTor
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class FeaturedDefaultBoolValueAttribute : Attribute
    {
    }
}
