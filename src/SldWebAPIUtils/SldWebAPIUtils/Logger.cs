using System;
using System.IO;

namespace SldWebAPIUtils
{
    /// <summary>
    /// Appends messages as lines to SldWebAPIUtils.log in the temp folder.
    /// </summary>
    public static class Logger
    {
        private static readonly object FileLock = new object();

        public static void Log(string message)
        {
            // The lock only orders appends from threads in this process. Other processes writing
            // the same file are not covered.
            lock (FileLock)
            {
                File.AppendAllText(Path.Combine(Path.GetTempPath(), "SldWebAPIUtils.log"), message + Environment.NewLine);
            }
        }
    }
}
