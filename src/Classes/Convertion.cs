/*
 * View model for the main window: it loads connection settings from user settings, validates them
 * through IDataErrorInfo and exposes the commands the window binds to. ConvertCmd runs a
 * background task that connects to VSS and SVN, imports the folder structure, then commits VSS
 * versions one comment group at a time, recording each commit in a CommitLog. Each run's log is
 * saved as a GUID-named XML file in LogPath, which refreshes LogFiles. Collections and change
 * notifications go through the UI dispatcher because the task runs off the UI thread. IsBusy
 * blocks a second run, and CancelCmd stops the loop between commits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Forms;

using System.Xml.Serialization;

using SharpSvn;

using Vss2Svn.Classes;
using Vss2Svn.Classes.VSS;
using Vss2Svn.Classes.SVN;
using Vss2Svn.Dialogs;

using Application = System.Windows.Application;

namespace Vss2Svn.Classes {
    public class Convertion : INotifyPropertyChanged, IDataErrorInfo {
        /// <summary>
        /// Set by every constructor call, so Current refers to the most recently created instance;
        /// it is null until one is built.
        /// </summary>
        private static Convertion _current;
        public static Convertion Current { get { return _current; } }

        private string _workingFolder;
        private string _logPath;

        private string _vssPath;
        private string _vssUsername;
        private string _vssPassword;

        private string _svnUrl;
        private string _svnUsername;
        private string _svnPassword;

        private DateTime? _startDateTime = null;
        /// <summary>
        /// Status lines shown in the window; only changed on the UI dispatcher, since the
        /// conversion task writes to it as well.
        /// </summary>
        private readonly ObservableCollection<string> _logs = new ObservableCollection<string>();

        public Convertion() {
            _current = this;

            // load from user settings
            var config = Properties.Settings.Default.UserSettings;
            // Without saved settings every field stays null; validation then reports the missing
            // values and LogPath falls back to its default folder.
            if (config != null) {
                _workingFolder = config.WorkingFolder;

                _vssPath = config.VssPath;
                _vssUsername = config.VssUsername;
                // Passwords are never read from settings and Save never writes them, so they must
                // be entered in each session.
                _vssPassword = String.Empty;

                _svnUrl = config.SvnUrl;
                _svnUsername = config.SvnUsername;
                _svnPassword = String.Empty;

                _logPath = Properties.Settings.Default.LogPath;
            }
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Each name is raised through Dispatcher.Invoke, so bindings update on the UI thread even
        /// when a property changes on the conversion task; Invoke blocks the calling thread until
        /// the handler has run.
        /// </summary>
        private void OnPropertyChanged(params string[] propertyNames) {
            if (PropertyChanged != null) foreach(var propertyName in propertyNames) Application.Current.Dispatcher.Invoke(new Action(()=> { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }));
        }
        #endregion

        #region IDataErrorInfo members
        public string Error {
            get {
                // Reflection asks the indexer about every public property, but only the four names
                // handled there can yield text. For example, an empty working folder and an empty
                // SVN URL give two messages, one per line; with no failures the result is null.
                IList<string> errors = new List<string>(from n in GetType().GetProperties() select this[n.Name] into m where !String.IsNullOrEmpty(m) select m);
                return (errors.Count > 0) ? errors.Aggregate(new StringBuilder(), (StringBuilder sb, string n)=>sb.AppendLine(n)).ToString().Trim() : null;
            }
        }

        /// <summary>
        /// Returns the first failing check for the named property, or null when it passes or the
        /// name is not validated.
        /// </summary>
        public string this[string columnName] {
            get {
                switch (columnName) {
                    case "WorkingFolder":
                        if (String.IsNullOrEmpty(_workingFolder)) return "working folder has not been specified";
                        // Checked against the disk on each read, so a folder removed after it was
                        // chosen fails here.
                        if (!Directory.Exists(_workingFolder)) return "specified working folder does not exist";
                        break;
                    case "VssPath":
                        if (String.IsNullOrEmpty(_vssPath)) return "VSS path has not been specified";
                        // The VSS path names a file, not a folder; the browse dialog picks
                        // srcsafe.ini.
                        if (!File.Exists(_vssPath)) return "specifed VSS path does not exist";
                        break;
                    case "VssUsername":
                        if (String.IsNullOrEmpty(_vssUsername)) return "invalid VSS user name";
                        break;
                    case "SvnUrl":
                        if (String.IsNullOrEmpty(_svnUrl)) return "SVN URL has not been specified";
                        break;
                }
                return null;
            }
        }
        #endregion

        #region Busy state
        /// <summary>
        /// Guards _isBusy, which is read and written by both the UI thread and the conversion task.
        /// </summary>
        private readonly object _busyLock = new Object();
        private Boolean _isBusy;
        public Boolean IsBusy {
            get {
                lock (_busyLock) return _isBusy;
            }
            set {
                // The check and the write share one lock, so of two callers setting true together
                // only the first passes; the change is announced outside the lock.
                Boolean changed;
                lock (_busyLock) {
                    changed = _isBusy != value;
                    _isBusy = value;
                }
                if (changed) {
                    OnPropertyChanged("IsBusy");
                } else {
                    // Setting true while already true throws, which stops a second conversion;
                    // setting false twice is silent.
                    if (value) throw new InvalidOperationException("Already in busy mode");
                }
            }
        }
        #endregion

        #region LogMessage/LogMessage
        private void LogMessage(string logMessage) {
            // Null or empty messages are dropped; others are trimmed, prefixed with the current
            // time as HH:mm:ss and appended on the UI thread.
            if (!String.IsNullOrEmpty(logMessage)) Application.Current.Dispatcher.Invoke(new Action(() => { _logs.Add(String.Format("{0:HH:mm:ss}: {1}", DateTime.Now, logMessage.Trim())); }));
        }
        private void LogMessage(string logMessage, params object[] logParams) {
            // Calls with a single string bind to the overload above, so only calls that pass
            // arguments go through String.Format.
            LogMessage(String.Format(logMessage, logParams));
        }
        #endregion

        #region Working folder

        public string WorkingFolder {
            get { return _workingFolder; }
            set {
                if (_workingFolder != value) {
                    _workingFolder = value;
                    OnPropertyChanged("WorkingFolder");
                }
            }
        }
        #endregion

        #region VSS
        public string VssPath {
            get { return _vssPath; }
            set {
                if (_vssPath != value) {
                    _vssPath = value;
                    OnPropertyChanged("VssPath");
                }
            }
        }

        public string VssUsername {
            get { return _vssUsername; }
            set {
                if (_vssUsername != value) {
                    _vssUsername = value;
                    OnPropertyChanged("VssUsername");
                }
            }
        }

        public string VssPassword {
            // Returns empty rather than null; no change is announced and the value is not
            // validated.
            get { return _vssPassword ?? String.Empty; }
            set { _vssPassword = value; }
        }
        #endregion

        #region SVN
        public string SvnUrl {
            get { return _svnUrl; }
            set {
                if (_svnUrl != value) {
                    _svnUrl = value;
                    OnPropertyChanged("SvnUrl");
                }
            }
        }

        public string SvnUsername {
            get { return _svnUsername; }
            set {
                if (_svnUsername != value) {
                    _svnUsername = value;
                    OnPropertyChanged("SvnUsername");
                }
            }
        }

        public string SvnPassword {
            get { return _svnPassword ?? String.Empty; }
            set { _svnPassword = value; }
        }
        #endregion

        #region Save settings
        /// <summary>
        /// Writes every setting except the passwords; _logPath is stored as is, and it holds the
        /// default folder once LogPath has been read.
        /// </summary>
        public void Save() {
            var config = new Config();
            config.WorkingFolder = _workingFolder;
            config.SvnUrl = _svnUrl;
            config.SvnUsername = _svnUsername;
            config.VssPath = _vssPath;
            config.VssUsername = _vssUsername;

            Properties.Settings.Default.UserSettings = config;
            Properties.Settings.Default.LogPath = _logPath;

            Properties.Settings.Default.Save();
        }
        #endregion

        #region Conversion Command
        /// <summary>
        /// Replaced by each new run; CancelCmd signals cancellation through it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Copy of the current source's token, read by the conversion loop.
        /// </summary>
        private CancellationToken _cancellationToken;
        private Task _convertTask; // Keep track for undone task, disable new tasks until this one is finished

        private void DoConvert(object parameter) {
            // A conversion not yet finished keeps its task and token, so it can still be cancelled.
            if (_convertTask != null && !_convertTask.IsCompleted) return;
            // Each run gets a fresh source; the previous run has completed by this point.
            _cancellationTokenSource = new CancellationTokenSource();
            _cancellationToken = _cancellationTokenSource.Token;

            _convertTask = Task.Factory.StartNew(() => {
                // If another run already holds the busy flag, the setter throws here, before the
                // try, so this task faults without clearing that run's flag.
                IsBusy = true; // will stop new tasks till this one is finished
                if (IsBusy) {
                    try {
                        // clear log
                        Application.Current.Dispatcher.Invoke(new Action(()=> _logs.Clear()));

                        // log commit progress
                        var commitLog = new CommitLog();
                        commitLog.MachineName = Environment.MachineName;
                        commitLog.UserName = Environment.UserName;
                        commitLog.StartDateTime = DateTime.Now;

                        try {
                            // Any validation message aborts before connecting; the catch below
                            // logs it and stores it as the run's Status.
                            var error = Error;
                            if (!String.IsNullOrEmpty(error)) throw new InvalidOperationException(error);

                            LogMessage("VSS database: {0} as {1}", _vssPath, _vssUsername);
                            var vssDatabase = VssDatabase.Connect(_workingFolder, _vssPath, _vssUsername, _vssPassword);

                            commitLog.WorkingFolder = _workingFolder;
                            commitLog.VssPath = _vssPath;

                            LogMessage("SVN database: {0} as {1}", _svnUrl, _svnUsername);
                            var svnDatabase = SvnDatabase.Connect(_svnUrl, _svnUsername, _svnPassword);
                            commitLog.SvnUrl = _svnUrl;

                            LogMessage("loading full tree...");
                            vssDatabase.LoadFullTree();

                            // VersionsCount is the progress total, while versionsLeft counts down
                            // per committed file for the commit log.
                            VersionsCount = vssDatabase.VersionCount;
                            var versionsLeft = vssDatabase.VersionCount;

                            commitLog.VersionsCount = versionsLeft;
                            commitLog.FilesCount = vssDatabase.FilesCount;

                            LogMessage("{0} versions loaded", vssDatabase.VersionCount);

                            VersionsProcessed = 0;
                            // The clock starts before the folder import, so EstimatedEndTime
                            // includes that time.
                            _startDateTime = DateTime.Now;
                            ShowProgress = true;
                            try {
                                LogMessage("create initial folder structure");
                                // The whole folder tree goes into one commit before any file
                                // version is committed.
                                svnDatabase.ImportFolder(vssDatabase.CreateDirectoryStructure(), "Initial folder structure");

                                // Cancellation is only checked between commits and between the
                                // files of one commit; a commit already under way is finished.
                                while (vssDatabase.AnyVersionToCommit && !_cancellationToken.IsCancellationRequested) {
                                    var commitComment = vssDatabase.CommentToCommit;
                                    // A null comment commits nothing, and the loop keeps going
                                    // while AnyVersionToCommit holds.
                                    if (commitComment != null) {
                                        var commitResult = new CommitResult();
                                        commitResult.StartDateTime = DateTime.Now;

                                        LogMessage(commitComment.ToString());
                                        var files = commitComment.Get();
                                        if (files != null && files.Length > 0) {
                                            // create files if needed
                                            foreach (var path in files) {
                                                var version = commitComment[path];
                                                // Version 1 is the file's first VSS version, so the
                                                // path is added to SVN before it is committed.
                                                if (version.VssVersionNumber == 1) svnDatabase.AddFile(path);
                                            }

                                            // commit changes
                                            try {
                                                var svnCommitResult = svnDatabase.Commit(files, commitComment.Comment);
                                                // With a null result no revision is recorded and the
                                                // revision properties below are left untouched.
                                                if (svnCommitResult != null) {
                                                    commitResult.Revision = svnCommitResult.Revision;
                                                    LogMessage("revision: {0}", svnCommitResult.Revision);
                                                }

                                                foreach (var path in files) {
                                                    var version = commitComment[path];
                                                    if (version != null) {
                                                        var commitResultFile = new CommitResultFile();
                                                        commitResultFile.VssPath = version.Parent.RemoteSpec;
                                                        commitResultFile.VssVersion = version.VssVersionNumber;
                                                        var svnUri = svnDatabase.GetUri(path);
                                                        if (svnUri != null) {
                                                            commitResultFile.SvnUrl = svnUri.ToString();
                                                            if (svnCommitResult != null) {
                                                                // update author and timestamp                                  
                                                                svnDatabase.SetRevisionProperty(svnUri, svnCommitResult.Revision, SvnPropertyNames.SvnAuthor, version.VssVersionUsername);
                                                                // All files of a commit share one revision, so these
                                                                // properties are set once per file and the last
                                                                // file's author and date remain.
                                                                svnDatabase.SetRevisionProperty(svnUri, svnCommitResult.Revision, SvnPropertyNames.SvnDate, version.SvnVersionDate);
                                                            }
                                                        }
                                                        commitResult.Files.Add(commitResultFile);
                                                    }
                                                    // Stops recording further files on cancel; the
                                                    // commit itself has already been made.
                                                    if (_cancellationToken.IsCancellationRequested) break;
                                                }
                                                // Subtracts the whole file count even after a break
                                                // above; for example, 120 versions left and a 3-file
                                                // commit leave 117.
                                                versionsLeft -= files.Length;
                                                commitResult.VersionsLeft = versionsLeft;
                                            } finally {
                                                // Runs even when Commit throws, so the failed
                                                // attempt still appears in the log with its end
                                                // time.
                                                commitResult.EndDateTime = DateTime.Now;
                                                commitLog.Logs.Add(commitResult);
                                            }

                                            // Only reached when the commit did not throw; the
                                            // setter also announces a new EstimatedEndTime.
                                            VersionsProcessed += files.Length;
                                        }
                                    }
                                }

                                // Reached only when the loop ends without an exception; otherwise
                                // the catch below sets Status to the error text.
                                commitLog.Status = _cancellationToken.IsCancellationRequested ? "Cancelled" : "Success";
                            } finally {
                                // Progress is hidden and the start time cleared on every outcome,
                                // so EstimatedEndTime returns null until the next run.
                                ShowProgress = false;
                                _startDateTime = null;
                            }
                        } catch (Exception ex) {
                            // handle exceptions
                            var sb = new StringBuilder("ERROR: ");
                            // Walks the inner-exception chain, one message per line.
                            do {
                                sb.AppendLine(ex.Message);
                                ex = ex.InnerException;
                            } while (ex != null);
                            LogMessage(sb.ToString());
                            commitLog.Status = sb.ToString().Trim();
                        } finally {
                            commitLog.EndDateTime = DateTime.Now;
                            // A log file is written for every run that got past the busy check,
                            // including one that failed validation.
                            LogMessage("Log file created: {0}", SaveCommitLog(commitLog));
                        }
                    } finally {
                        // Reached on every exit from the try, so a failed run still lets the next
                        // one start.
                        IsBusy = false; // let new tasks along
                    }
                }
            }
            , _cancellationToken);
        }

        private RelayCommand _convertCmd;
        public ICommand ConvertCmd {
            get {
                // Created on first read and reused, so bindings get the same command each time.
                if (_convertCmd == null) _convertCmd = new RelayCommand(new Action<object>((o) => DoConvert(o)));
                return _convertCmd;
            }
        }
        #endregion

        #region Browse folders command
        private void DoBrowseWorkingFolder(object parameter) {
            var folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.Description = "Select working folder";
            folderBrowserDialog.SelectedPath = WorkingFolder;

            // The folder only changes when the dialog is confirmed.
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK) WorkingFolder = folderBrowserDialog.SelectedPath;
        }

        private RelayCommand _browseWorkingFolderCmd;
        public ICommand BrowseWorkingFolderCmd {
            get {
                if (_browseWorkingFolderCmd == null) _browseWorkingFolderCmd = new RelayCommand(new Action<object>((o) => DoBrowseWorkingFolder(o)));
                return _browseWorkingFolderCmd;
            }
        }

        private void DoBrowseVssPath(object parameter) {
            var openFileDialog = new OpenFileDialog();
            // Starts in the folder of the current VSS path; Path.GetDirectoryName returns null
            // when VssPath is null.
            openFileDialog.InitialDirectory = Path.GetDirectoryName(VssPath);
            // Only files named srcsafe.ini are offered, matching the file check in the validator.
            openFileDialog.Filter = "SourceSafe file|srcsafe.ini";
            openFileDialog.Multiselect = false;

            if (openFileDialog.ShowDialog() == DialogResult.OK) VssPath = openFileDialog.FileName;
        }

        private RelayCommand _browseVssPathCmd;
        public ICommand BrowseVssPathCmd {
            get {
                if (_browseVssPathCmd == null) _browseVssPathCmd = new RelayCommand(new Action<object>((o) => DoBrowseVssPath(o)));
                return _browseVssPathCmd;
            }
        }
        #endregion

        #region Progress

        private Boolean _showProgress = false;
        public Boolean ShowProgress {
            get { return _showProgress; }
            // Private setters: only this class changes the progress values, from the conversion
            // task.
            private set {
                if (_showProgress != value) {
                    _showProgress = value;
                    OnPropertyChanged("ShowProgress");
                }
            }
        }

        private int _versionsCount = 0;
        public int VersionsCount {
            get { return _versionsCount; }
            private set {
                if (_versionsCount != value) {
                    _versionsCount = value;
                    OnPropertyChanged("VersionsCount");
                }
            }
        }

        private int _versionsProcessed = 0;
        public int VersionsProcessed {
            get { return _versionsProcessed; }
            private set {
                if (_versionsProcessed != value) {
                    _versionsProcessed = value;
                    // EstimatedEndTime is derived from this value, so it is announced along with
                    // it.
                    OnPropertyChanged("VersionsProcessed", "EstimatedEndTime");
                }
            }
        }

        public DateTime? EstimatedEndTime {
            get {
                // Elapsed time is scaled by total over processed versions and added to the start.
                // Example: start 10:00, now 10:20, 50 of 200 versions done gives 20 min × 200 / 50
                // = 80 min, so 11:20. Null before the first commit or outside a run.
                if (VersionsProcessed > 0 && _startDateTime.HasValue) return _startDateTime.Value.Add(TimeSpan.FromTicks(DateTime.Now.Subtract(_startDateTime.Value).Ticks * VersionsCount / VersionsProcessed));
                else return null;
            }
        }
        #endregion

        #region Logs
        public IReadOnlyCollection<string> Logs {
            // The backing collection is observable, so bindings see additions and clears.
            get { return _logs; }
        }
        #endregion

        #region Save Logs
        private void DoSaveLogsToFile(object parameter) {
            // Does nothing while busy; the dialog starts in LogPath, or the default location when
            // LogPath is null.
            if (!IsBusy) {
                var saveFileDialog = new SaveFileDialog();
                saveFileDialog.InitialDirectory = LogPath ?? String.Empty;
                saveFileDialog.Filter = "Text files|*.txt|All files|*.*";
                saveFileDialog.DefaultExt = "txt";

                // Writes one line per log entry, replacing any existing file of that name.
                if (saveFileDialog.ShowDialog() == DialogResult.OK) {
                    // Save lines to file
                    File.WriteAllLines(saveFileDialog.FileName, _logs.ToArray<string>());
                }
            }
        }

        private RelayCommand _saveLogsToFileCmd;
        public ICommand SaveLogsToFileCmd {
            get {
                if (_saveLogsToFileCmd == null) _saveLogsToFileCmd = new RelayCommand(new Action<object>((o) => DoSaveLogsToFile(o)));
                return _saveLogsToFileCmd;
            }
        }
        #endregion

        #region Help
        private void DoShowAbout(object parameter) {
            // Shown modally over the main window.
            new AboutDlg() {
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }

        private RelayCommand _showAboutCmd;
        public ICommand ShowAboutCmd {
            get {
                if (_showAboutCmd == null) _showAboutCmd = new RelayCommand(new Action<object>((o) => DoShowAbout(o)));
                return _showAboutCmd;
            }
        }
        #endregion

        #region Commit logs
        public string LogPath {
            get {
                // Falls back to Vss2Svn\Logs under the roaming application data folder and keeps
                // that value.
                if (String.IsNullOrEmpty(_logPath)) {
                    _logPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Vss2Svn", "Logs");
                }

                try {
                    // Creates the folder if needed on every read; only IOException is turned into
                    // null, other errors propagate.
                    var directory = Directory.CreateDirectory(_logPath);
                    if (directory.Exists) return _logPath;
                    return null;
                } catch (IOException) {
                    return null;
                }
            }
            set {
                if (_logPath != value) {
                    _logPath = value;
                    // Forces the next LogFiles read to scan the new folder.
                    _logFilesLoaded = false;
                    OnPropertyChanged("LogPath", "LogFiles");
                }
            }
        }

        private readonly ObservableCollection<LogFileInfo> _logFiles = new ObservableCollection<LogFileInfo>();
        private Boolean _logFilesLoaded = false;
        /// <summary>
        /// Rebuilds the list when forced or not yet loaded: clears it, then adds each top-level
        /// .xml file, oldest write time first, all on the UI thread. When LogPath is null the
        /// loaded flag stays false, so the next read tries again.
        /// </summary>
        private void RefreshLogFiles(Boolean forceRefresh) {
            if (forceRefresh || !_logFilesLoaded) {
                Application.Current.Dispatcher.Invoke(new Action(() => _logFiles.Clear()));

                var logfilesPath = LogPath;
                if (!String.IsNullOrEmpty(logfilesPath)) {
                    foreach (var logFile in from n in Directory.GetFiles(logfilesPath, "*.xml", SearchOption.TopDirectoryOnly) select new LogFileInfo(n) into m orderby m.LastModified select m) Application.Current.Dispatcher.Invoke(new Action(()=> _logFiles.Add(logFile)));
                    _logFilesLoaded = true;
                }
                // Announced even when the scan found nothing, so bindings re-read the count.
                OnPropertyChanged("HasLogFiles");
            }
        }

        /// <summary>
        /// The first read scans the folder; later reads return the cached list until a forced
        /// refresh or a new LogPath.
        /// </summary>
        public IReadOnlyCollection<LogFileInfo> LogFiles {
            get { 
                RefreshLogFiles(false);
                return _logFiles;
            }
        }

        public Boolean HasLogFiles {
            // Reading LogFiles may trigger the first scan.
            get { return LogFiles.Count > 0; }
        }

        /// <summary>
        /// Built on first use and reused for later runs.
        /// </summary>
        private XmlSerializer _commitLogSerializer;
        private string SaveCommitLog(CommitLog data) {
            // A fresh GUID names each file, so runs never overwrite one another; with a null
            // LogPath the file goes to the current directory.
            var fileName = Path.GetFullPath(Path.Combine(LogPath ?? String.Empty, String.Format("{0}.xml", Guid.NewGuid().ToString("D"))));
            // FileMode.Create replaces any file with the same name.
            using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write)) {
                if (_commitLogSerializer == null) _commitLogSerializer = new XmlSerializer(typeof(CommitLog));
                _commitLogSerializer.Serialize(fileStream, data);
            }

            // Forced rescan so the new log shows in the list at once.
            RefreshLogFiles(true);

            return fileName;
        }
        #endregion

        #region LogFile management
        private void DoOpenLogFile(LogFileInfo logFile) {
            // A log that no longer opens triggers a rescan, which drops stale entries.
            if(logFile != null && !logFile.Open()) RefreshLogFiles(true);
        }

        private RelayCommand _openLogFileCmd;
        public ICommand OpenLogFileCmd {
            get {
                // Anything that is not a LogFileInfo arrives as null and is ignored.
                if (_openLogFileCmd == null) _openLogFileCmd = new RelayCommand(new Action<object>((o) => DoOpenLogFile(o as LogFileInfo)));
                return _openLogFileCmd;
            }
        }

        private void DoExploreLogFiles(object parameter) {
            var logPath = LogPath;
            // Process.Start with a folder path opens it through the shell.
            if (Directory.Exists(logPath)) Process.Start(logPath);
        }

        private RelayCommand _exploreLogFilesCmd;
        public ICommand ExploreLogFilesCmd {
            get {
                if (_exploreLogFilesCmd == null) _exploreLogFilesCmd = new RelayCommand(new Action<object>((o) => DoExploreLogFiles(o)));
                return _exploreLogFilesCmd;
            }
        }
        #endregion

        #region Cancel command
        private void DoCancel(object parameter) {
            // Cancels only a run still in progress; the loop sees the request at its next check
            // and the log records Cancelled.
            if (_convertTask != null && !_convertTask.IsCompleted) {
                if (_cancellationTokenSource != null) {
                    if (!_cancellationTokenSource.IsCancellationRequested) _cancellationTokenSource.Cancel();
                }
            }
        }

        private RelayCommand _cancelCmd;
        public ICommand CancelCmd {
            get {
                if (_cancelCmd == null) _cancelCmd = new RelayCommand(new Action<object>((o) => DoCancel(o)));
                return _cancelCmd;
            }
        }
        #endregion
    }
}
