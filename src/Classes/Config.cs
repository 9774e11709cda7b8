/*
 * Settings snapshot that Convertion.Save stores in the application user settings and the
 * Convertion constructor reads back. It holds the working folder and the SVN and VSS locations and
 * user names; passwords are kept out of it.
 */
using System.Runtime.Serialization;

namespace Vss2Svn.Classes {
    [DataContract]
    public class Config {
        private string _workingFolder;
        private string _svnUrl;
        private string _svnUsername;

        private string _vssPath;
        private string _vssUsername;

        public string WorkingFolder { get { return _workingFolder; } set { _workingFolder = value; } }
        public string SvnUrl { get { return _svnUrl; } set { _svnUrl = value; } }
        public string SvnUsername { get { return _svnUsername; } set { _svnUsername = value; } }

        public string VssPath { get { return _vssPath; } set { _vssPath = value; } }
        public string VssUsername { get { return _vssUsername; } set { _vssUsername = value; } }
    }
}
