/*
 * Data kept for one conversion run and written to XML by Convertion through XmlSerializer.
 * CommitLog holds who ran it and where, the settings used, the timing, the final status and the
 * counts, plus one CommitResult per attempted commit. Each CommitResult lists a CommitResultFile
 * for every file, pairing its VSS path and version with the SVN URL. XmlSerializer works from the
 * public properties; the list properties have only getters and are filled through them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Vss2Svn.Classes {
    [DataContract]
    public class CommitLog {
        private string _machineName;
        private string _userName;
        private DateTime _startDateTime;
        /// <summary>
        /// Null until the run's final step sets it.
        /// </summary>
        private DateTime? _endDateTime;

        private string _workingFolder;
        private string _vssPath;
        private string _svnUrl;

        /// <summary>
        /// Holds Success, Cancelled or the error text of a failed run.
        /// </summary>
        private String _status;
        /// <summary>
        /// Left null when a run fails before the VSS tree is loaded.
        /// </summary>
        private int? _filesCount;
        private int? _versionsCount;

        private readonly List<CommitResult> _logs = new List<CommitResult>();

        public string MachineName { get { return _machineName; } set { _machineName = value; } }
        public string UserName { get { return _userName; } set { _userName = value; } }

        public string WorkingFolder { get { return _workingFolder; } set { _workingFolder = value; } }
        public string VssPath { get { return _vssPath; } set { _vssPath = value; } }
        public string SvnUrl { get { return _svnUrl; } set { _svnUrl = value; } }

        public DateTime StartDateTime { get { return _startDateTime; } set { _startDateTime = value; } }
        public DateTime? EndDateTime { get { return _endDateTime; } set { _endDateTime = value; } }

        public String Status { get { return _status; } set { _status = value; } }
        public int? FilesCount { get { return _filesCount; } set { _filesCount = value; } }
        public int? VersionsCount { get { return _versionsCount; } set { _versionsCount = value; } }

        public List<CommitResult> Logs { get { return _logs; } }
    }

    [DataContract]
    public class CommitResultFile {
        private string _vssPath;
        private int _vssVersion;
        private string _svnUrl;

        public string VssPath { get { return _vssPath; } set { _vssPath = value; } }
        public int VssVersion { get { return _vssVersion; } set { _vssVersion = value; } }
        public string SvnUrl { get { return _svnUrl; } set { _svnUrl = value; } }
    }

    [DataContract]
    public class CommitResult {
        /// <summary>
        /// Null when the SVN commit returned no result or threw.
        /// </summary>
        private long? _revision;
        /// <summary>
        /// Null when the commit threw before the count was updated.
        /// </summary>
        private int? _versionsLeft;
        private DateTime _startDateTime;
        private DateTime _endDateTime;

        private readonly List<CommitResultFile> _files = new List<CommitResultFile>();

        public long? Revision { get { return _revision; } set { _revision = value; } }
        public int? VersionsLeft { get { return _versionsLeft; } set { _versionsLeft = value; } }
        public DateTime StartDateTime { get { return _startDateTime; } set { _startDateTime = value; } }
        public DateTime EndDateTime { get { return _endDateTime; } set { _endDateTime = value; } }

        public List<CommitResultFile> Files { get { return _files; } } 
    }
}
