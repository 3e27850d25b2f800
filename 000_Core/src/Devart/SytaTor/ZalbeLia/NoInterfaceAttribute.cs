using System;

namespace Devart.SytaTor.ZalbeLia
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class NoInterfaceAttribute : Attribute
    {
    }
}
