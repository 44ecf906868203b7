/*
 * Writes timestamped debug messages to a text file under ~/Logs/MelveVo named after
 * PluginLog.SystemName, and lets callers locate, read or delete that file. The full path is
 * resolved once in the constructor through the engine's INopFileProvider and then shared by every
 * method. Messages are written only when the constructor received showDebugInfo true, and the
 * write, clear and read steps sit in catch-all blocks, so failures show up only as missing entries
 * or a null read.
 */
using Nop.Core.Infrastructure;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Logger
{
    /// <summary>
    /// Represents a plugin file logger
    /// </summary>
    public class ZENDATRALogger
    {
        private readonly bool _showDebugInfo;
        private readonly INopFileProvider _fileProvider;
        private string _logFileName;
        private string _logFileFullPath;



        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="showDebugInfo">Flag to write debug messages to the log file</param>
        public ZENDATRALogger(bool showDebugInfo = false)
        {
            _showDebugInfo = showDebugInfo;


            _logFileName = PluginLog.SystemName;

            // An empty system name falls back to a fixed file name, so the path never ends in a
            // bare ".txt".
            if (_logFileName.Length == 0)
                _logFileName = "WidgetShowmessage";

            this._fileProvider = EngineContext.Current.Resolve<INopFileProvider>();


            this._logFileFullPath = _fileProvider.MapPath("~/Logs/MelveVo/" + _logFileName + ".txt");




        }

        /// <summary>
        /// Log an informational message
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public async Task LogMessageAsync(string message)
        {
            try
            {
                // With debug off the call returns at once, so nothing is formatted or written.
                if (this._showDebugInfo == false)
                    return;


                message = string.Format("{0}{1}{2}",
                  DateTime.Now.ToString("G"),
                  Environment.NewLine,
                  message
              );


                try
                {
                    // Once the file passes 10 * 1024 * 1024 = 10,485,760 bytes it is deleted
                    // before this append, so the log restarts from this message; errors here are
                    // ignored and the write still goes ahead.
                    if (_fileProvider.FileExists(_logFileFullPath) && (_fileProvider.FileLength(_logFileFullPath) > 10 * 1024 * 1024))
                    {
                        _fileProvider.DeleteFile(_logFileFullPath);
                    }
                }
                catch
                {

                }


                // The folder is created if missing, and FileMode.Append creates the file too;
                // FileShare.Read lets ReadAllBytesAsync or others read while the writer has it
                // open.
                Directory.CreateDirectory(Path.GetDirectoryName(_logFileFullPath));
                using (var fs = new FileStream(_logFileFullPath, FileMode.Append, FileAccess.Write, FileShare.Read))
                {
                    using (var sw = new StreamWriter(fs))
                    {
                        await sw.WriteLineAsync(message);
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Clear log file
        /// </summary>
        public void ClearLogFile()
        {
            try
            {
                if (_fileProvider.FileExists(_logFileFullPath))
                {
                    _fileProvider.DeleteFile(_logFileFullPath);
                }
            }
            catch { }
        }

        /// <summary>
        /// Get log file path
        /// </summary>
        /// <returns>Log file path</returns>
        public string GetLogFilePath()
        {
            return _logFileFullPath;
        }

        /// <summary>
        /// Read log file
        /// </summary>
        /// <returns>Log file content</returns>
        public async Task<byte[]> ReadAllBytesAsync()
        {
            // A missing file and a failed read both give null, so callers must check for null
            // rather than an empty array.
            if (!_fileProvider.FileExists(_logFileFullPath))
                return null;

            try
            {
                return await _fileProvider.ReadAllBytesAsync(_logFileFullPath);
            }
            catch
            {
            }
            return null;
        }

    }
}
