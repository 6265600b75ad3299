using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Ixledor.Library;
using Xunit;

namespace Ixledor.Tests
{
    public class UpdateTests
    {
        public UpdateTests()
        {
            TestSandbox.Enter();
        }

        private static string VersionFile(string version, string date)
        {
            string[] parts = version.Split('.');
            return "VersionMajor|" + parts[0] + "\nVersionMinor|" + parts[1] + "\nVersionBuild|" + parts[2] + "\nVersionRevision|" + parts[3]
                + "\nMessage|Version " + version + " is out.\nDownloadURL|http://127.0.0.1/get\nReleaseDate|" + date + "\n";
        }

        /// <summary>
        /// The served Key|Value file gives version, message, address and date; an unreadable date
        /// makes the whole answer null, as a failed download does.
        /// </summary>
        [Fact]
        public void VersionCheckReadsTheServedFile()
        {
            using (LoopbackServer server = new LoopbackServer())
            {
                server.Files["/version.txt"] = VersionFile("2.3.4.5", "20240115");
                VersionCheck.VersionInfo info = VersionCheck.GetCurrentVersion();
                Assert.Equal(new Version(2, 3, 4, 5), info.version);
                Assert.Equal("Version 2.3.4.5 is out.", info.message);
                Assert.Equal("http://127.0.0.1/get", info.url);
                Assert.Equal(new DateTime(2024, 1, 15), info.releaseDate);

                server.Files["/version.txt"] = VersionFile("2.3.4.5", "2024-01-15");
                Assert.Null(VersionCheck.GetCurrentVersion());
            }
        }

        /// <summary>
        /// The start's automatic check shows VersionInfoForm for a newer served version, then
        /// stores the extensions list in the cache.
        /// </summary>
        [Fact]
        public void NewerVersionShowsVersionInfoForm()
        {
            using (LoopbackServer server = new LoopbackServer())
            {
                server.Files["/version.txt"] = VersionFile("1.2.0.0", "20240115");
                server.Files["/collect/AllExtensions.txt"] = ".exe\n.com\n";
                string file = Directories.Cache + "cached_allextens.txt";
                File.Delete(file);

                Task<string> shown = Dialogs.CloseNext(f => f is VersionInfoForm);
                UpdateChecker.StartCheck(false);
                string text = shown.Result;
                Assert.Contains("Version 1.2.0.0 is out.", text);
                Assert.Contains("Installed version: 1.0.0.0", text);
                Assert.Contains("New version: 1.2.0.0", text);

                for (int i = 0; i < 100 && !File.Exists(file); i++)
                {
                    Thread.Sleep(100);
                }
                Assert.Equal(".exe\n.com\n", File.ReadAllText(file));
            }
        }

        /// <summary>
        /// A manual check says "up to date" when the served version is not newer, and shows the
        /// error dialog (titled with the program name only) when the server does not answer.
        /// </summary>
        [Fact]
        public void ManualCheckSaysUpToDateOrShowsTheError()
        {
            string name = AppInfo.GetTheme().NameLong;
            using (LoopbackServer server = new LoopbackServer())
            {
                server.Files["/version.txt"] = VersionFile("1.0.0.0", "20240115");
                Task<string> shown = Dialogs.CloseNext(f => f.Text == name + " Update Check");
                UpdateChecker.StartCheck(true);
                shown.Wait();

                server.Stop();
                shown = Dialogs.CloseNext(f => f.Text == name);
                UpdateChecker.StartCheck(true);
                shown.Wait();
            }
        }

        /// <summary>
        /// The daily report waits a day from the last saved check, which is read back from the
        /// cache file.
        /// </summary>
        [Fact]
        public void DailyReportWaitsADayFromTheLastCheck()
        {
            string file = Directories.Cache + "lastCheck.txt";
            Directory.CreateDirectory(Directories.Cache);
            File.Delete(file);
            UpdateCheckTimestamp.LoadLastCheck();
            Assert.True(UpdateCheckTimestamp.HasDayPassed());

            UpdateCheckTimestamp.SaveLastCheck();
            Assert.False(UpdateCheckTimestamp.HasDayPassed());
            UpdateCheckTimestamp.LoadLastCheck();
            Assert.False(UpdateCheckTimestamp.HasDayPassed());

            File.WriteAllText(file, DateTime.Now.AddHours(-23).ToString());
            UpdateCheckTimestamp.LoadLastCheck();
            Assert.False(UpdateCheckTimestamp.HasDayPassed());
            File.WriteAllText(file, DateTime.Now.AddHours(-25).ToString());
            UpdateCheckTimestamp.LoadLastCheck();
            Assert.True(UpdateCheckTimestamp.HasDayPassed());
        }

        /// <summary>
        /// The start posts its event, with the program's version, to the reporting path.
        /// </summary>
        [Fact]
        public void StartEventReachesTheReportingServer()
        {
            using (LoopbackServer server = new LoopbackServer())
            {
                UiOptionsStore.SaveOptions();
                MainForm form = new MainForm(false);
                form.Dispose();
                string expected = "/report maj=1&min=0&bug=0&rev=0&type=event&value=" + StringTable.GetString(411570991);
                string post;
                while (server.Posts.TryTake(out post, 10000) && post != expected)
                {
                }
                Assert.Equal(expected, post);
            }
        }
    }

    /// <summary>
    /// A loopback HTTP server on a free port that BuildProps points the program at for the test:
    /// it serves Files by path and keeps each POST as "path body", answering OK.
    /// </summary>
    internal sealed class LoopbackServer : IDisposable
    {
        public readonly ConcurrentDictionary<string, string> Files = new ConcurrentDictionary<string, string>();
        public readonly BlockingCollection<string> Posts = new BlockingCollection<string>();
        private readonly HttpListener listener = new HttpListener();
        private readonly string savedBaseUrl = BuildProps.Props.baseUrl;

        public LoopbackServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            BuildProps.Props.baseUrl = "0.0.1:" + port;
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    string path = context.Request.Url.AbsolutePath;
                    string text = null;
                    if (context.Request.HttpMethod == "POST")
                    {
                        Posts.Add(path + " " + new StreamReader(context.Request.InputStream).ReadToEnd());
                        text = "OK";
                    }
                    context.Response.StatusCode = text != null || Files.TryGetValue(path, out text) ? 200 : 404;
                    byte[] data = Encoding.UTF8.GetBytes(text ?? string.Empty);
                    context.Response.OutputStream.Write(data, 0, data.Length);
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // the listener was stopped
            }
        }

        public void Stop()
        {
            listener.Close();
        }

        public void Dispose()
        {
            Stop();
            BuildProps.Props.baseUrl = savedBaseUrl;
        }
    }

    /// <summary>
    /// Waits for a window the code under test opens (modal, on whichever thread) and closes it,
    /// giving its title and texts.
    /// </summary>
    internal static class Dialogs
    {
        public static Task<string> CloseNext(Func<Form, bool> match)
        {
            return Task.Run(() =>
            {
                for (int i = 0; i < 200; i++)
                {
                    Form form = null;
                    try
                    {
                        form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                    }
                    catch (InvalidOperationException)
                    {
                        // the list changed while it was read
                    }
                    if (form != null)
                    {
                        string text = null;
                        form.Invoke(new MethodInvoker(delegate
                        {
                            text = Describe(form);
                            form.Close();
                        }));
                        return text;
                    }
                    Thread.Sleep(100);
                }
                throw new TimeoutException("no window appeared");
            });
        }

        private static string Describe(Control control)
        {
            return control.Text + "\n" + string.Concat(control.Controls.Cast<Control>().Select(Describe));
        }
    }
}
