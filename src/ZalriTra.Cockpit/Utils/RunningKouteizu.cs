/*
 * Holds the state of one launched Kouteizu: its process, embedded window handle, opened file, edit
 * mode, the object it shows and its display name.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace ZalriTra.Cockpit.Utils
{
    public class RunningKouteizu
    {
        public Process Process { get; set; }
        public IntPtr AppWin { get; set; }
        public FileInfo KzdFile { get; set; }

        public bool IsEditing { get; set; }
        public object Target { get; set; }
        /// <summary>
        /// kouteizuの表示とsendback時のメッセージに使用するための名前
        /// プロジェクト名 or プロジェクト名 - 予定セット名
        /// </summary>
        public string ProjectName { get;set; }
    }
}
