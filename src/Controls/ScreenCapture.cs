/*
 * Copies the pixels of a window, or of the whole desktop, into a managed Bitmap using Win32 GDI
 * calls, and can write that image to a file in a chosen ImageFormat. Capture and Save2 go through
 * the desktop window handle. All four public methods end in CaptureWindow, which creates the
 * device contexts and bitmap, copies the pixels, and frees the native handles again.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Controls
{
    public class ScreenCapture
    {
        public Image Capture()
        {
            return CaptureWindow(UserNative.GetDesktopWindow());
        }

        /// <summary>
        /// GetWindowDC covers the whole window, including the non-client area. Its size comes from
        /// GetWindowRect in screen coordinates, and the copy starts at the window's own (0, 0).
        /// </summary>
        public Image CaptureWindow(IntPtr handle)
        {
            IntPtr hSrc = handle;
            IntPtr winDC = UserNative.GetWindowDC(hSrc);
            UserNative.NativeRect window = default(UserNative.NativeRect);
            UserNative.GetWindowRect(hSrc, ref window);
            int width = window.Right - window.Left;
            int height = window.Bottom - window.Top;
            IntPtr hDest = GdiNative.CreateCompatibleDC(winDC);
            IntPtr hBitmap = GdiNative.CreateCompatibleBitmap(winDC, width, height);
            IntPtr hOld = GdiNative.SelectObject(hDest, hBitmap);
            GdiNative.BitBlt(hDest, 0, 0, width, height, winDC, 0, 0, GdiNative.SrcCopy);
            // The previous object is restored so hBitmap is no longer selected into hDest. After
            // that, the memory DC can be deleted while the bitmap survives for FromHbitmap.
            GdiNative.SelectObject(hDest, hOld);
            GdiNative.DeleteDC(hDest);
            UserNative.ReleaseDC(hSrc, winDC);
            // FromHbitmap makes a GDI+ copy of the GDI bitmap, so the native handle must be
            // deleted only after this call.
            Bitmap bmp = System.Drawing.Image.FromHbitmap(hBitmap);
            GdiNative.DeleteObject(hBitmap);
            return bmp;
        }

        public void SaveWindow(IntPtr handle, string imgPath, ImageFormat imgStorageFormatStyle)
        {
            var image = CaptureWindow(handle);
            image.Save(imgPath, imgStorageFormatStyle);
        }

        public void Save2(string imgPath, ImageFormat imgStorageFormatStyle)
        {
            var image = Capture();
            image.Save(imgPath, imgStorageFormatStyle);
        }

        private class GdiNative
        {
            /// <summary>
            /// This is the standard SRCCOPY raster operation, which copies source pixels to the
            /// destination unchanged.
            /// </summary>
            public const int SrcCopy = 0x00CC0020;
            [DllImport("gdi32.dll")]
            public static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int wDest, int hDest, IntPtr hdcSource, int xSrc, int ySrc, int RasterOp);
            [DllImport("gdi32.dll")]
            public static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);
            [DllImport("gdi32.dll")]
            public static extern IntPtr CreateCompatibleDC(IntPtr hdc);
            [DllImport("gdi32.dll")]
            public static extern bool DeleteDC(IntPtr hdc);
            [DllImport("gdi32.dll")]
            public static extern bool DeleteObject(IntPtr hdc);
            [DllImport("gdi32.dll")]
            public static extern IntPtr SelectObject(IntPtr hdc, IntPtr bmp);
        }

        private class UserNative
        {
            [DllImport("user32.dll")]
            public static extern IntPtr GetDesktopWindow();
            [DllImport("user32.dll")]
            public static extern IntPtr GetWindowDC(IntPtr ptr);
            [DllImport("user32.dll")]
            public static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDc);
            [DllImport("user32.dll")]
            public static extern IntPtr GetWindowRect(IntPtr hWnd, ref NativeRect rect);

            /// <summary>
            /// The field order matches the Win32 RECT layout (left, top, right, bottom) that
            /// GetWindowRect fills.
            /// </summary>
            public struct NativeRect
            {
                public int Left;
                public int Top;
                public int Right;
                public int Bottom;
            }
        }
    }
}
