using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SharpSvn;
using Vss2Svn.Classes.SVN;
using Vss2Svn.Classes.VSS;
using Xunit;

namespace Vss2Svn.Tests {
    /// <summary>
    /// The two halves of a conversion: reading the SourceSafe history and writing to Subversion.
    /// </summary>
    public class ConversionTests : IDisposable {
        /// <summary>
        /// A fresh name per test instance; xUnit builds a new instance for each test, so tests
        /// never share a database, working copy or repository.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "vss2svn-" + Guid.NewGuid().ToString("N"));

        private readonly string _vssFolder;
        private readonly string _workingFolder;

        public ConversionTests() {
            _vssFolder = Path.Combine(_root, "vss");
            _workingFolder = Path.Combine(_root, "work");
            Directory.CreateDirectory(_vssFolder);
            Directory.CreateDirectory(_workingFolder);
            File.WriteAllText(Path.Combine(_vssFolder, "srcsafe.ini"), "");
        }

        public void Dispose() {
            // Recursive, since the root holds the database, the working copy and, in the second
            // test, the repository.
            Directory.Delete(_root, true);
        }

        private void WriteVersion(string spec, int number, string date, string user, string action, string comment) {
            File.AppendAllText(Path.Combine(_vssFolder, "versions.txt"), String.Join("\t", spec, number, date, user, action, comment) + "\n");
            // Labels get no content file. Every other version's content is its spec and number,
            // e.g. "$/ProjA/a.txt v2", so the text of a got file shows which version landed.
            if (!action.StartsWith("Labeled")) {
                var content = Path.Combine(_vssFolder, "data", spec.Substring(2), number.ToString());
                Directory.CreateDirectory(Path.GetDirectoryName(content));
                File.WriteAllText(content, spec + " v" + number);
            }
        }

        /// <summary>
        /// Fails the test on any non-zero exit; only standard output is captured and returned.
        /// </summary>
        private static string Run(string fileName, string arguments) {
            var process = Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            return output;
        }

        [Fact]
        public void VssDatabaseHandsOutCommentGroupsOldestFirstUntilAllVersionsAreGot() {
            // The dates fix the expected order: both "first" versions on 1 January, the fix pair
            // on 2 and 3 January, c.txt at midnight on 3 January and d.txt last.
            WriteVersion("$/ProjA/a.txt", 1, "2020-01-01T10:00:00", "alice", "Created", "first");
            WriteVersion("$/ProjA/a.txt", 2, "2020-01-03T10:00:00", "bob", "Checked in", "Fix");
            WriteVersion("$/ProjA/a.txt", 3, "2020-01-04T10:00:00", "bob", "Labeled v1", "");
            WriteVersion("$/ProjA/Sub/b.txt", 1, "2020-01-01T12:00:00", "alice", "Created", "first");
            // Differs from "Fix" only in case. The two fix dates average to 2 January 22:00, two
            // hours before c.txt's version.
            WriteVersion("$/ProjA/Sub/b.txt", 2, "2020-01-02T10:00:00", "bob", "Checked in", "FIX");
            // Earlier than a.txt's "Fix" but later than the average of the two "fix" versions.
            WriteVersion("$/ProjB/c.txt", 1, "2020-01-03T00:00:00", "carol", "Created", "");
            // A version whose get leaves no file is passed over, not picked again.
            WriteVersion("$/ProjB/d.txt", 1, "2020-01-05T00:00:00", "carol", "Created", "gone");
            File.Delete(Path.Combine(_vssFolder, "data", "ProjB", "d.txt", "1"));

            var database = VssDatabase.Connect(_workingFolder, Path.Combine(_vssFolder, "srcsafe.ini"), "alice", "");
            database.LoadFullTree();
            // Four files: a, b, c and d. Six of the seven written lines are expected to count as
            // versions.
            Assert.Equal(4, database.FilesCount);
            Assert.Equal(6, database.VersionCount);

            // A folder is created for each project under the working folder, and the working
            // folder itself is returned.
            Assert.Equal(_workingFolder, database.CreateDirectoryStructure());
            Assert.True(Directory.Exists(Path.Combine(_workingFolder, "ProjA", "Sub")));
            Assert.True(Directory.Exists(Path.Combine(_workingFolder, "ProjB")));

            var groups = new List<string>();
            // Each pass takes one comment group; Get writes its versions into the working folder
            // and returns the paths written.
            while (database.AnyVersionToCommit) {
                var comment = database.CommentToCommit;
                var files = comment.Get();
                // The comment is lowercased so either spelling of fix passes. The contents are
                // sorted so the string does not depend on the order in which Get returns paths.
                groups.Add(comment.Comment.ToLower() + ": " + String.Join(", ", files.Select(n => File.ReadAllText(n)).OrderBy(n => n)));
                // Bounds the loop: if a group were handed out again, the test fails here instead
                // of never ending.
                Assert.True(groups.Count <= 4);
            }
            // An empty comment is expected to be reported as "comment missing", and d.txt's group
            // ends with an empty file list.
            Assert.Equal(new[] {
                "first: $/ProjA/a.txt v1, $/ProjA/Sub/b.txt v1",
                "fix: $/ProjA/a.txt v2, $/ProjA/Sub/b.txt v2",
                "comment missing: $/ProjB/c.txt v1",
                "gone: " }, groups);
        }

        [Fact]
        public void ConversionCommitsEachVersionWithItsAuthorAndDate() {
            var repository = Path.Combine(_root, "repo");
            Run("svnadmin", "create \"" + repository + "\"");
            var hook = Path.Combine(repository, "hooks", "pre-revprop-change");
            // Subversion refuses to change revision properties such as svn:author and svn:date
            // unless this hook exists and exits 0; chmod makes it runnable.
            File.WriteAllText(hook, "#!/bin/sh\nexit 0\n");
            Run("chmod", "+x \"" + hook + "\"");
            var url = new Uri(repository).AbsoluteUri;

            WriteVersion("$/Proj A/a.txt", 1, "2020-01-01T10:00:00", "alice", "Created", "say \"hello\"");
            WriteVersion("$/Proj A/a.txt", 2, "2020-01-02T10:00:00", "bob", "Checked in", "second");

            // The same calls, in the same order, as the view model's conversion.
            var vssDatabase = VssDatabase.Connect(_workingFolder, Path.Combine(_vssFolder, "srcsafe.ini"), "alice", "");
            var svnDatabase = SvnDatabase.Connect(url, "", "");
            vssDatabase.LoadFullTree();
            // Importing the bare folder tree is revision 1, so the two versions are expected to
            // become revisions 2 and 3.
            Assert.Equal(1, svnDatabase.ImportFolder(vssDatabase.CreateDirectoryStructure(), "Initial folder structure").Revision);
            var revisions = new List<long>();
            while (vssDatabase.AnyVersionToCommit) {
                var comment = vssDatabase.CommentToCommit;
                var files = comment.Get();
                // Version 1 is a file's first appearance, so it has to be scheduled with svn add
                // before the commit.
                foreach (var path in files) if (comment[path].VssVersionNumber == 1) svnDatabase.AddFile(path);
                var result = svnDatabase.Commit(files, comment.Comment);
                revisions.Add(result.Revision);
                foreach (var path in files) {
                    // Revision properties are set against a repository URL, so the working-copy
                    // path is first turned into one.
                    var svnUri = svnDatabase.GetUri(path);
                    Assert.Equal(url + "/Proj%20A/a.txt", svnUri.AbsoluteUri);
                    svnDatabase.SetRevisionProperty(svnUri, result.Revision, SvnPropertyNames.SvnAuthor, comment[path].VssVersionUsername);
                    // Runs once per file, so in a group of several files the last file's author
                    // and date stay on the revision.
                    svnDatabase.SetRevisionProperty(svnUri, result.Revision, SvnPropertyNames.SvnDate, comment[path].SvnVersionDate);
                }
            }
            Assert.Equal(new long[] { 2, 3 }, revisions);
            Assert.Null(svnDatabase.Commit(new[] { Path.Combine(_workingFolder, "Proj A", "a.txt") }, "nothing changed"));

            var log = Run("svn", "log --xml " + url);
            // versions.txt dates are local time while svn:date is UTC, so the expected date is
            // converted. Only up to the seconds is matched, because svn appends a fraction and Z.
            Assert.Contains("<author>alice</author>\n<date>" + new DateTime(2020, 1, 1, 10, 0, 0).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss"), log);
            Assert.Contains("<author>bob</author>\n<date>" + new DateTime(2020, 1, 2, 10, 0, 0).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss"), log);
            Assert.Contains("<msg>say \"hello\"</msg>", log);
            // The repository head holds the content of the last version got.
            Assert.Equal("$/Proj A/a.txt v2", Run("svn", "cat " + url + "/Proj%20A/a.txt"));
        }
    }
}
