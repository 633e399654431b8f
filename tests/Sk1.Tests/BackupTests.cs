/*
 * Tests database backups into a folder. A second backup renames the first Sk1.bak to a single file
 * matching Sk1_*.bak of the same size. A folder that does not exist gives one message and sets
 * BackupError without creating the folder. A file that holds no backup is left in place.
 */
using System;
using System.IO;
using DataAccess;
using Xunit;

namespace Sk1.Tests
{
    public class BackupTests
    {
        [Fact]
        public void ASecondBackupMovesTheFirstAside()
        {
            // Each test uses its own new folder under the temp path, deleted afterwards wherever
            // the test created it.
            string folder = Path.Combine(Path.GetTempPath(), "sk1bak" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            daProgramInfo programInfo = new daProgramInfo();
            try
            {
                var shown = MessageBoxes.Capture(() => programInfo.BackupDatabase(folder));
                Assert.Empty(shown);
                Assert.False(programInfo.BackupError);
                Assert.Equal(new[] { "Sk1.bak" }, Array.ConvertAll(Directory.GetFiles(folder), Path.GetFileName));
                long firstSize = new FileInfo(Path.Combine(folder, "Sk1.bak")).Length;

                shown = MessageBoxes.Capture(() => programInfo.BackupDatabase(folder));
                Assert.Empty(shown);
                Assert.Equal(2, Directory.GetFiles(folder).Length);
                Assert.Single(Directory.GetFiles(folder, "Sk1_*.bak"));
                // The renamed file has the first backup's size, which shows it is the first backup
                // moved aside.
                Assert.Equal(firstSize, new FileInfo(Directory.GetFiles(folder, "Sk1_*.bak")[0]).Length);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ABackupToAFolderThatDoesNotExistFailsAndWritesNothing()
        {
            string folder = Path.Combine(Path.GetTempPath(), "sk1bak" + Guid.NewGuid().ToString("N"));
            daProgramInfo programInfo = new daProgramInfo();
            var shown = MessageBoxes.Capture(() => programInfo.BackupDatabase(folder));
            Assert.Contains("Cannot open backup device", Assert.Single(shown));
            Assert.True(programInfo.BackupError);
            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public void AFileThatHoldsNoBackupIsLeftInPlace()
        {
            string folder = Path.Combine(Path.GetTempPath(), "sk1bak" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Sk1.bak"), "not a backup");
            try
            {
                // CountBackupSets on a text file named Sk1.bak must show exactly one message and
                // leave the folder as it was.
                Assert.Single(MessageBoxes.Capture(() => new daProgramInfo().CountBackupSets(folder)));
                Assert.Equal(new[] { "Sk1.bak" }, Array.ConvertAll(Directory.GetFiles(folder), Path.GetFileName));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
