// Plain stand-in for the Android host (Mono.Android): the Java.Lang, Java.Util and Java.IO types EasySet uses.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        readonly object _value;

        public Object() { }

        internal Object(object value)
        {
            _value = value;
        }

        public static implicit operator Object(int value) => new Object(value);
        public static implicit operator Object(long value) => new Object(value);
        public static implicit operator Object(bool value) => new Object(value);
        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static explicit operator int(Object value) => Convert.ToInt32(value._value);
        public static explicit operator long(Object value) => Convert.ToInt64(value._value);
        public static explicit operator bool(Object value) => (bool)value._value;
        public static explicit operator string(Object value) => value?.ToString();

        public override string ToString()
        {
            return _value != null ? _value.ToString() : GetType().FullName + "@" + GetHashCode().ToString("x");
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    public interface ICharSequence
    {
        int Length();
        char CharAt(int index);
    }

    public sealed class String : Object, ICharSequence
    {
        public String(string value) : base(value ?? "") { }
        public int Length() => ToString().Length;
        public char CharAt(int index) => ToString()[index];
    }

    public static class JavaSystem
    {
        // The process stays: exiting finishes every activity, as the user closing the app would.
        public static void Exit(int status)
        {
            // The status is ignored, whereas JavaSystem.Exit on Android ends the process with that
            // status.
            Android.Runtime.AndroidHost.FinishAll();
        }
    }
}

namespace Java.Util
{
    public abstract class Calendar : Java.Lang.Object { }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }
        /// <summary>
        /// Java's File.toString gives the path as it was passed in; here it gives the full path,
        /// resolved and normalized by GetFullPath.
        /// </summary>
        public override string ToString() => AbsolutePath;
    }
}
