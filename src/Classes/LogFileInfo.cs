/*
 * Wraps one commit log file for the log list, exposing its name, folder and last write time, which
 * the list sorts by. Open refreshes the file state and starts it through the shell, returning
 * false when it is gone.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Vss2Svn.Classes {
    public class LogFileInfo {
        private readonly FileInfo _info;

        public LogFileInfo(string fileName) {
            _info = new FileInfo(fileName);
        }

        public string FullName { get { return _info.FullName; } }
        public DirectoryInfo Path { get { return _info.Directory; } }
        public string Name { get { return _info.Name; } }
        public DateTime LastModified { get { return _info.LastWriteTime; } }

        public Boolean Open() {
            _info.Refresh();
            return (_info.Exists) ? Process.Start(_info.FullName) != null : false;
        }
    }
}
