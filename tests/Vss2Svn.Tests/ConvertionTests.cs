/*
 * Checks the view model Convertion through its constructor, which takes its fields from
 * Properties.Settings.Default, and through Save, the field indexer and Error. Both tests write
 * that static settings object, so they change state shared by everything in the process.
 */
using System;
using System.IO;
using System.Linq;
using Vss2Svn.Classes;
using Xunit;

namespace Vss2Svn.Tests {
    /// <summary>
    /// The view model's saved settings and input validation; both start from the user settings,
    /// since its setters need a running WPF application.
    /// </summary>
    public class ConvertionTests {
        /// <summary>
        /// Replacing UserSettings before construction is how each case sets its inputs; passwords
        /// are not part of this Config.
        /// </summary>
        private static Convertion FromSettings(string workingFolder, string vssPath, string vssUsername, string svnUrl, string svnUsername) {
            Properties.Settings.Default.UserSettings = new Config() { WorkingFolder = workingFolder, VssPath = vssPath, VssUsername = vssUsername, SvnUrl = svnUrl, SvnUsername = svnUsername };
            return new Convertion();
        }

        [Fact]
        public void SaveKeepsTheSettingsButNeverThePasswords() {
            Properties.Settings.Default.LogPath = "reports";
            var first = FromSettings("work", "vss/srcsafe.ini", "vssuser", "file:///repo", "svnuser");
            first.VssPassword = "vss secret";
            first.SvnPassword = "svn secret";
            // Clearing both settings after construction leaves only what Save writes for the
            // second instance to read back.
            Properties.Settings.Default.UserSettings = null;
            Properties.Settings.Default.LogPath = null;

            first.Save();

            // The passwords come back empty, so Save is expected to keep them out of the settings.
            var second = new Convertion();
            Assert.Equal(new[] { "work", "vss/srcsafe.ini", "vssuser", "file:///repo", "svnuser", "", "" },
                new[] { second.WorkingFolder, second.VssPath, second.VssUsername, second.SvnUrl, second.SvnUsername, second.VssPassword, second.SvnPassword });
            // LogPath was cleared, so Save is expected to write back the log path the first
            // instance read.
            Assert.Equal("reports", Properties.Settings.Default.LogPath);
        }

        [Fact]
        public void ValidationNamesEachInvalidFieldAndErrorJoinsThem() {
            // The temp folder exists but is a folder, so as VssPath it is reported as not
            // existing; a valid VSS path is a file.
            var folder = Path.GetTempPath();
            var invalid = FromSettings("", folder, "", "", "svnuser");
            Assert.Equal("working folder has not been specified", invalid["WorkingFolder"]);
            Assert.Equal("specifed VSS path does not exist", invalid["VssPath"]);
            Assert.Equal("invalid VSS user name", invalid["VssUsername"]);
            Assert.Equal("SVN URL has not been specified", invalid["SvnUrl"]);
            // Error joins the field messages with line breaks, in an order the test does not rely
            // on, so they are trimmed and sorted ordinally.
            Assert.Equal(new[] { "SVN URL has not been specified", "invalid VSS user name", "specifed VSS path does not exist", "working folder has not been specified" },
                invalid.Error.Split('\n').Select(n => n.Trim()).OrderBy(n => n, StringComparer.Ordinal));

            // A missing working folder gets a different message from an empty one.
            Assert.Equal("specified working folder does not exist", FromSettings(Path.Combine(folder, Guid.NewGuid().ToString()), "", "", "", "")["WorkingFolder"]);

            var iniFile = Path.GetTempFileName();
            // GetTempFileName creates the file, so the path exists. An empty SVN user name is
            // accepted, while an empty VSS one is not.
            var valid = FromSettings(folder, iniFile, "vssuser", "file:///repo", "");
            Assert.Null(valid.Error);
            File.Delete(iniFile);
        }
    }
}
