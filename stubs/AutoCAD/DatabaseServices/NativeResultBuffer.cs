// Stand-in for AutoCAD's ResultBuffer.UnmanagedObject: the list as ObjectARX's resbuf chain in native memory, for
// the native calls that take one (acedCmd). Each item is {next item, restype, value}, the value a union as wide
// as three doubles: text as a UTF-16 string pointer, integers and reals in place. The chain lives as long as the
// ResultBuffer.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class ResultBuffer
    {
        private const int ItemSize = 40, TypeOffset = 8, ValueOffset = 16;
        [NonSerialized] private readonly List<IntPtr> native = new List<IntPtr>();

        public IntPtr UnmanagedObject
        {
            get
            {
                IntPtr next = IntPtr.Zero;
                for (int i = values.Count - 1; i >= 0; i--)
                {
                    IntPtr item = Marshal.AllocHGlobal(ItemSize);
                    native.Add(item);
                    Marshal.WriteIntPtr(item, next);
                    Marshal.WriteInt16(item, TypeOffset, values[i].TypeCode);
                    switch (values[i].Value)
                    {
                        case string s: native.Add(Marshal.StringToHGlobalUni(s)); Marshal.WriteIntPtr(item, ValueOffset, native[native.Count - 1]); break;
                        case short n: Marshal.WriteInt16(item, ValueOffset, n); break;
                        case int n: Marshal.WriteInt32(item, ValueOffset, n); break;
                        case double d: Marshal.WriteInt64(item, ValueOffset, BitConverter.DoubleToInt64Bits(d)); break;
                    }
                    next = item;
                }
                return next;
            }
        }

        ~ResultBuffer() { foreach (IntPtr p in native) Marshal.FreeHGlobal(p); }
    }
}
