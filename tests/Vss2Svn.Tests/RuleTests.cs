/*
 * Checks when RelayCommand runs and raises CanExecuteChanged, and that LogFileInfo will not open a
 * report deleted after it was listed.
 */
using System.IO;
using Vss2Svn.Classes;
using Xunit;

namespace Vss2Svn.Tests {
    public class RuleTests {
        [Fact]
        public void RelayCommandRunsOnlyWhenAllowedAndRaisesOnlyOnChange() {
            var allowed = false;
            var runs = 0;
            var raised = 0;
            // The predicate reads the local flag, so flipping allowed changes the command's answer
            // with no other call.
            var command = new RelayCommand(o => runs++, o => allowed);
            command.CanExecuteChanged += (sender, e) => raised++;

            command.Execute(null);
            Assert.Equal(0, runs);
            // The blocked Execute still raises CanExecuteChanged once; the following CanExecute,
            // giving the same answer, raises nothing.
            Assert.Equal(1, raised);
            Assert.False(command.CanExecute(null));
            Assert.Equal(1, raised);

            allowed = true;
            command.Execute(null);
            Assert.Equal(1, runs);
            // The switch to allowed raises the event again.
            Assert.Equal(2, raised);
        }

        [Fact]
        public void LogFileInfoDoesNotOpenAReportDeletedSinceListing() {
            var fileName = Path.GetTempFileName();
            var report = new LogFileInfo(fileName);
            // Deleted after construction, so Open has to check the file at call time.
            File.Delete(fileName);
            Assert.False(report.Open());
        }
    }
}
