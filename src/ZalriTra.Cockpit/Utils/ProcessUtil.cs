/*
 * Starts Kouteizu on a .kzd file and embeds its main window inside a WinForms control, and asks
 * such a window to close by posting window messages. LaunchKouteizu waits for the process to go
 * idle and polls for its main window. It then reparents that window into the control, replaces its
 * style and sizes it to fill the control. ResizeKouteizu can be called again whenever the control
 * changes size.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace ZalriTra.Cockpit.Utils
{
    public class ProcessUtil
    {
        // uranの終了用
        // https://ja.wikibooks.org/wiki/Windows_%E3%83%97%E3%83%AD%E3%82%B0%E3%83%A9%E3%83%9F%E3%83%B3%E3%82%B0/%E3%83%97%E3%83%AD%E3%82%BB%E3%82%B9%E3%83%BB%E3%83%97%E3%83%AD%E3%82%B0%E3%83%A9%E3%83%A0%E3%81%AE%E5%88%B6%E5%BE%A1
        private const int WM_COMMAND = 0x0111;
        private const int ID_APP_EXIT = 0xe141;
        private const int WM_APP = 0x8000;
        private const int WM_T_CLEAR_MODIFIED = WM_APP + 0x3E3;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll")]
        private static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);
        [DllImport("user32.dll")]
        private static extern uint SetWindowLong(IntPtr hWnd, int index, uint unValue);
        [DllImport("user32.dll")]
        private static extern int ShowWindow(IntPtr hwnd, int nCmd);
        [DllImport("user32.dll")]
        private static extern int MoveWindow(IntPtr hwnd, int x, int y, int nWidth, int nHeight, int bRepaint);
        private const int SW_SHOWNORMAL = 1;
        private const int GWL_STYLE = (-16);
        private const uint WS_VISIBLE = (0x10000000);

        public static void TerminateUran(IntPtr hwnd, bool overrideModifiedFlag=false)
        {
            if (overrideModifiedFlag){
                // Posted first, so it is queued ahead of the exit command for the same window.
                // PostMessage does not wait, so the window may still be open when this method
                // returns.
                PostMessage(hwnd, WM_T_CLEAR_MODIFIED, IntPtr.Zero, IntPtr.Zero);
            }
            PostMessage(hwnd, WM_COMMAND, new IntPtr(ID_APP_EXIT), IntPtr.Zero);
        }

        public static (Process, IntPtr) LaunchKouteizu(FileInfo kzdFile, Control parentWindow, bool isEditing)
        {
            // Starting a file path opens it with its associated application. Read-only opens use
            // the "OpenAsReadOnly" verb instead of the default one.
            var si = new ProcessStartInfo(kzdFile.FullName);
            if (!isEditing){
                si.Verb = "OpenAsReadOnly";
            }
            var kouteizu = Process.Start(si);
            kouteizu.WaitForInputIdle();
            var appWin = GetAppWin(kouteizu);
            ShowWindow(appWin, SW_SHOWNORMAL);
            SetParent(appWin, parentWindow.Handle);
            // Overwriting the whole style with only WS_VISIBLE drops the caption and borders, so
            // the window sits frameless inside the control.
            SetWindowLong(appWin, GWL_STYLE, WS_VISIBLE);
            ResizeKouteizu(appWin, parentWindow);
            return (kouteizu, appWin);
        }

        public static void ResizeKouteizu(IntPtr appWin, Control parentWindow)
        {
            if (appWin != IntPtr.Zero)
            {
                // Fills the control from its top-left corner, e.g. an 800x600 control gives an
                // 800x600 window at 0,0; a zero handle is skipped.
                MoveWindow(appWin, 0, 0, parentWindow.Width, parentWindow.Height, 1);
            }
        }

        private static IntPtr GetAppWin(Process kouteizu)
        {
            // Kouteizuの初期化を待った上でKouteizuウィンドウハンドルを探す
            for (int i = 0; i < 100; i++)
            {
                var app = kouteizu.MainWindowHandle;
                if (app != IntPtr.Zero)
                {
                    return app;
                }
                Thread.Sleep(50);
            }
            return IntPtr.Zero;
        }
    }
}
