// Stand-in for the Java.Lang binding of Mono.Android: the base of every bound Java object and CharSequence.
using System;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    /// <summary>
    /// Base of every bound Java object. Here it is a plain .NET object.
    /// </summary>
    public class Object : IJavaObject, IDisposable, IJavaPeerable
    {
        public IntPtr Handle => IntPtr.Zero;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// A readable sequence of characters.
    /// </summary>
    public interface ICharSequence : IJavaObject
    {
        int Length();

        char CharAt(int index);
    }

    /// <summary>
    /// A Java string, the plain CharSequence.
    /// </summary>
    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;

        public String(string value)
        {
            _value = value ?? string.Empty;
        }

        public int Length() => _value.Length;

        public char CharAt(int index) => _value[index];

        public override string ToString() => _value;
    }
}
