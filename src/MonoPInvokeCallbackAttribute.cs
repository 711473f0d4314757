/*
 * Marker attribute for methods called back from native code; the delegate type passed to it is not
 * stored.
 */
using System;

public sealed class MonoPInvokeCallbackAttribute : Attribute
{
    public MonoPInvokeCallbackAttribute(Type type)
    {
    }
}
