/*
 * Marker attribute with no members, usable on classes and structs; ITab_Ninja carries it.
 */
using System;

namespace NarutoMod
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class HotSwappableAttribute : Attribute
    {
    }
}
