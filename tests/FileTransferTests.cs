using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Ixledor.ui.FileTransfer;
using Xunit;

namespace Ixledor.Tests
{
    /// <summary>
    /// The file-transfer service as the main form starts it (file sharing saved as on), asked on
    /// loopback the way a peer asks it. Each test leaves both transfer stores empty.
    /// </summary>
    public class FileTransferTests : IDisposable
    {
        private readonly MainForm form;
        private readonly string folder = Path.Combine(TestSandbox.Root, "transfer");

        public FileTransferTests()
        {
            TestSandbox.Enter();
            Directory.CreateDirectory(folder);
            UiOptionsStore.GetOptions().allowFileTransfer = true;
            UiOptionsStore.SaveOptions();
            // As Main does: the stores hand work to this instance's message loop, which the
            // program's Application.Run gives a window handle.
            form = new MainForm(false);
            typeof(MainForm).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, form);
            IntPtr handle = form.Handle;
        }

        public void Dispose()
        {
            foreach (FT_TransferInformation transfer in FileTransferManager.GetAllSentTransfers().Concat(FileTransferManager.GetAllReceivedTransfers()))
                FileTransferManager.RemoveTransfer(transfer.TransferId);
            form.Dispose();
        }

        private static string Send(string method, string path)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + FileTransferService.Port + "/" + path);
            req.Method = method;
            req.Proxy = null;
            if (method != "GET")
                req.ContentLength = 0;
            using (WebResponse response = req.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        private static string Register(Guid id, ulong size, string name)
        {
            return Send(StringTable.GetString(411616882), StringTable.GetString(411609189) + id + StringTable.GetString(411609089) + size + StringTable.GetString(411609136) + name);
        }

        private FT_TransferInformation Offer(string content)
        {
            FT_TransferInformation offer = new FT_TransferInformation();
            offer.TransferId = Guid.NewGuid();
            offer.FileName = Path.Combine(folder, offer.TransferId + ".txt");
            File.WriteAllText(offer.FileName, content);
            offer.FileShortName = Path.GetFileName(offer.FileName);
            offer.FileSize = (ulong)content.Length;
            offer.RecipientIP = "127.0.0.1";
            FileTransferManager.StartTransfer(offer);
            return offer;
        }

        /// <summary>
        /// The reply names this machine; a registered offer (sent again, as the sender's monitor
        /// does) is stored once under its sender with the escaped name restored; closing it removes it.
        /// </summary>
        [Fact]
        public void ServiceAnswersReplyAndKeepsRegisteredOffers()
        {
            Assert.True(FileTransferService.GetInstance().IsRunning());
            string[] reply = Send("GET", StringTable.GetString(411615702)).Split('\n');
            Assert.Contains(StringTable.GetString(411609241) + "=" + StringTable.GetString(411609230), reply);
            Assert.Contains(StringTable.GetString(411609270) + "=" + Environment.MachineName, reply);

            Guid id = Guid.NewGuid();
            Register(id, 1234, "my%20notes%23.txt");
            Register(id, 1234, "my%20notes%23.txt");
            FT_TransferInformation offer = FileTransferManager.GetReceivedTransfers("127.0.0.1").Single();
            Assert.Equal(id, offer.TransferId);
            Assert.Equal(1234UL, offer.FileSize);
            Assert.Equal("my notes#.txt", offer.FileShortName);
            Assert.Equal("127.0.0.1", offer.RecipientIP);
            Assert.Equal(FT_Status.WAITING, offer.Status);

            Send(StringTable.GetString(411616882), StringTable.GetString(411610048) + id);
            Assert.Empty(FileTransferManager.GetAllReceivedTransfers());
        }

        /// <summary>
        /// The tray's file sharing item stops the service and saves the choice; a second click starts
        /// it again.
        /// </summary>
        [Fact]
        public void TrayItemTurnsFileSharingOffAndOn()
        {
            ToolStripMenuItem sharing = (ToolStripMenuItem)((ToolStripMenuItem)TrayContextMenu.Instance().Items[3]).DropDownItems[0];
            sharing.PerformClick();
            Assert.False(FileTransferService.GetInstance().IsRunning());
            Assert.False(UiOptionsStore.GetOptions().allowFileTransfer);
            Assert.Throws<WebException>(() => Send("GET", StringTable.GetString(411615702)));

            sharing.PerformClick();
            Assert.True(FileTransferService.GetInstance().IsRunning());
            Assert.NotEmpty(Send("GET", StringTable.GetString(411615702)));
        }

        /// <summary>
        /// Our offers to the asking peer come back through the offer list as the client reads it;
        /// the id parameter narrows the list to that offer.
        /// </summary>
        [Fact]
        public void OfferListRoundTrip()
        {
            FT_TransferInformation first = Offer("first");
            FT_TransferInformation second = Offer("second one");

            Dictionary<Guid, FT_TransferInformation> listed = FileTransferManager.ParseOffers(Send("GET", StringTable.GetString(411615664)), "10.9.8.7");
            Assert.Equal(2, listed.Count);
            FT_TransferInformation read = listed[second.TransferId];
            Assert.Equal(second.FileShortName, read.FileShortName);
            Assert.Equal(10UL, read.FileSize);
            Assert.Equal("127.0.0.1", read.RecipientIP);
            Assert.Equal("10.9.8.7", read.SenderIP);

            listed = FileTransferManager.ParseOffers(Send("GET", StringTable.GetString(411615664) + StringTable.GetString(411625838) + first.TransferId), "127.0.0.1");
            Assert.Equal(new[] { first.TransferId }, listed.Keys.ToArray());
        }

        /// <summary>
        /// A received offer is fetched from its sender's service and, once placed where the user
        /// chose, replaces the file there and leaves the cache; an id the sender does not offer
        /// fails. Closing the transfer releases the sender's file.
        /// </summary>
        [Fact]
        public void ReceivedFileIsFetchedAndPlaced()
        {
            FT_TransferInformation sent = Offer("file body");
            FT_TransferInformation received = new FT_TransferInformation();
            received.TransferId = sent.TransferId;
            received.SenderIP = "127.0.0.1";

            Assert.True(FileTransferManager.DownloadTransfer(received));
            Assert.Equal(FT_Status.COMPLETE, received.Status);
            string cached = received.FileName;
            string target = Path.Combine(folder, "placed", "file.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.WriteAllText(target, "old");
            FirewallRules.changeTransferPath(received, target);
            Assert.Equal("file body", File.ReadAllText(target));
            Assert.False(File.Exists(cached));

            FT_TransferInformation unknown = new FT_TransferInformation();
            unknown.TransferId = Guid.NewGuid();
            unknown.SenderIP = "127.0.0.1";
            Assert.False(FileTransferManager.DownloadTransfer(unknown));
            Assert.Equal(FT_Status.FAILURE, unknown.Status);

            Send(StringTable.GetString(411616882), StringTable.GetString(411610048) + sent.TransferId);
            Assert.Empty(FileTransferManager.GetAllSentTransfers());
            File.WriteAllText(sent.FileName, "changed after the transfer");
        }

        /// <summary>
        /// The sent store files offers under their recipient, the received store under their
        /// sender; a repeated id is refused; archiving drops only the received entry; removing by id
        /// clears both stores.
        /// </summary>
        [Fact]
        public void StoresFileTransfersByRemoteAndId()
        {
            FT_TransferInformation sent = Offer("a");
            FT_TransferInformation received = new FT_TransferInformation();
            received.TransferId = Guid.NewGuid();
            received.SenderIP = "127.0.0.5";
            received.RecipientIP = "127.0.0.1";
            FileTransferManager.ScheduleTransfer(received);
            FT_TransferInformation again = new FT_TransferInformation();
            again.TransferId = received.TransferId;
            again.SenderIP = "127.0.0.5";
            FileTransferManager.ScheduleTransfer(again);

            Assert.Same(sent, FileTransferManager.GetSentTransfers("127.0.0.1").Single());
            Assert.Same(received, FileTransferManager.GetReceivedTransfers("127.0.0.5").Single());
            Assert.Empty(FileTransferManager.GetReceivedTransfers("127.0.0.1"));

            FileTransferManager.ArchiveTransfer(received);
            Assert.Empty(FileTransferManager.GetAllReceivedTransfers());
            Assert.Single(FileTransferManager.GetAllSentTransfers());

            // The same transfer sent to this machine and received back is in both stores.
            FT_TransferInformation loop = new FT_TransferInformation();
            loop.TransferId = sent.TransferId;
            loop.SenderIP = "127.0.0.1";
            FileTransferManager.ScheduleTransfer(loop);
            FileTransferManager.RemoveTransfer(sent.TransferId);
            Assert.Empty(FileTransferManager.GetAllReceivedTransfers());
            Assert.Empty(FileTransferManager.GetAllSentTransfers());
        }
    }
}
