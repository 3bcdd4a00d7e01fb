/*
 * COM contract for a window-like object with text, size, handle and session properties, plus Open,
 * SetFocus and OpenChild.
 */
using System;

namespace Dalnetia
{
    [System.Runtime.InteropServices.Guid("65297852-7EC4-47DE-A1B5-475BE7F0DFFB")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface ISTDForm
    {
        int ReleaseCallbackAddress { get; set; }
        int EventCallbackAddress { get; set; }
        /// <summary>
        /// Hwnd and Handle are read-only IntPtr values, whereas GetHandle returns the handle as an
        /// int.
        /// </summary>
        IntPtr Hwnd { get; }
        IntPtr Handle { get; }
        string Text { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        int Left { get; }
        int Right { get; }
        int SessionID { get; set; }

        int GetHandle();

        void SetFocus();

        void OpenChild(int Handle);

        void Open();
    }
}
