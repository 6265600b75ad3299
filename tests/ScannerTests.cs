using System;
using System.IO;
using Xunit;
using ZalveLix.Framework.Windows;

namespace Ixledor.Tests
{
    /// <summary>
    /// scan.exe through its own entry point, with clamscan and a signature database written here.
    /// </summary>
    public class ScannerTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "scan-tests-" + Guid.NewGuid().ToString("N"));

        public ScannerTests()
        {
            Directory.CreateDirectory(folder);
            string signature = BitConverter.ToString(System.Text.Encoding.ASCII.GetBytes("IXLEDOR-TEST-SIGNATURE")).Replace("-", "");
            File.WriteAllText(Path.Combine(folder, "test.ndb"), "Ixledor.Test.Sig:0:*:" + signature + "\n");
            Environment.SetEnvironmentVariable("SCAN_DATABASE", Path.Combine(folder, "test.ndb"));
            Environment.SetEnvironmentVariable("SCAN_QUARANTINE", Path.Combine(folder, "quarantine"));
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static int Scan(params string[] args)
        {
            return (int)typeof(VirusUtils).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        [Fact]
        public void ExitCodesFollowTheScanResult()
        {
            string clean = Path.Combine(folder, "clean.txt");
            File.WriteAllText(clean, "nothing to see");
            string infected = Path.Combine(folder, "infected {1}.txt");
            File.WriteAllText(infected, "xxIXLEDOR-TEST-SIGNATURExx");

            Assert.Equal(-1, Scan());
            Assert.Equal(0, Scan(clean));
            Assert.Equal(1, Scan(infected));
            Assert.False(File.Exists(infected));
            Assert.True(File.Exists(Path.Combine(folder, "quarantine", "infected {1}.txt")));
            Assert.Equal(2, Scan(Path.Combine(folder, "missing.txt")));
        }

        /// <summary>The file is kept to its owner during the scan; a clean one gets its rights back.</summary>
        [Fact]
        public void ACleanFileKeepsItsRights()
        {
            string clean = Path.Combine(folder, "shared.txt");
            File.WriteAllText(clean, "nothing to see");
            var info = new Mono.Unix.UnixFileInfo(clean);
            info.FileAccessPermissions = (Mono.Unix.FileAccessPermissions)Convert.ToInt32("644", 8);

            Assert.Equal(0, Scan(clean));
            info.Refresh();
            Assert.Equal((Mono.Unix.FileAccessPermissions)Convert.ToInt32("644", 8), info.FileAccessPermissions);
        }

        [Fact]
        public void ContentsAreScannedThroughATemporaryFile()
        {
            VirusUtils.Check(new byte[0], "empty");
            VirusUtils.Check(new byte[] { 1, 2, 3 }, "bytes");
            var found = Assert.Throws<VirusFoundException>(() => VirusUtils.Check(System.Text.Encoding.ASCII.GetBytes("IXLEDOR-TEST-SIGNATURE"), "download"));
            Assert.Equal("download", found.Message);
        }

        [Fact]
        public void ARelativePathIsRefused()
        {
            Assert.Throws<ArgumentException>(() => VirusUtils.Check("relative.txt"));
        }
    }
}
