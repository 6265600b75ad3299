/*
 * Keeps two in-memory lists of file transfers and talks to each remote's file transfer service
 * over HTTP, using short-timeout requests whose URLs are built from StringTable texts. One list
 * holds the offers this instance makes to remotes, and the other holds the offers remotes make to
 * it. Offers enter through StartTransfer or ScheduleTransfer, which queue UI work on the MainForm
 * thread with BeginInvoke. They leave through ReleaseTransfer, ArchiveTransfer, RemoveTransfer and
 * the cleanup methods. A background thread started by the static constructor wakes every 15
 * seconds to announce waiting sent offers again and to drop received ones the remote no longer
 * lists. CredentialsDialog is a small form with a user name box, a password box, and OK and Cancel
 * buttons.
 */
using System;
using System.Net;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Ixledor.ui.FileTransfer;
using Ixledor.Library;
using System.Net.Sockets;

/// <summary>
/// Provides functions that relate to the sent transfer cache and the received transfer cache
/// </summary>
internal sealed partial class FileTransferManager
{
    /// <summary>
    /// Set by the static constructor before the monitor thread starts, so the thread can log from
    /// its first pass.
    /// </summary>
    protected static readonly ILog Logger;

    /// <summary>
    /// open file transfer dialogs by transfer id
    /// </summary>
    private static Dictionary<Guid, FileTransferDialog> _transferDialogs;

    /// <summary>
    /// tracks the transfers the local instance is offering to remotes
    /// </summary>
    private static SentTransferStore _recentTransferCache;

    /// <summary>
    /// tracks the transfers remotes are offering to the local instance
    /// </summary>
    private static ReceivedTransferStore _recentTransferRequestCache;

    /// <summary>
    /// values stored per remote IP
    /// </summary>
    private static Dictionary<string, string> _shortNameTracker;

    /// <summary>
    /// holds the method that updates the firewall rules
    /// </summary>
    private static TransferCallback _updateFirewallCallback;

    /// <summary>
    /// Runs once before any static member is first used; every collection is created before the
    /// thread starts because MonitorTransfers reads both stores right away.
    /// </summary>
    static FileTransferManager()
    {
        Logger = LogManager.GetLogger(typeof(FileTransferManager));
        _transferDialogs = new Dictionary<Guid, FileTransferDialog>();
        _recentTransferCache = new SentTransferStore();
        _recentTransferRequestCache = new ReceivedTransferStore();
        _shortNameTracker = new Dictionary<string, string>();

        Thread t = new Thread(new ThreadStart(MonitorTransfers));
        t.Name = StringTable.GetString(411609516);
        // A background thread does not keep the process alive, so the endless MonitorTransfers
        // loop ends with the application.
        t.IsBackground = true;
        t.Start();
    }

    #region per-remote settings
    /// <summary>
    /// The indexer adds a new IP or overwrites its earlier value; a null ip makes Dictionary throw,
    /// and that is logged rather than passed on.
    /// </summary>
    public static void SetSetting(string ip, string shortName)
    {
        try
        {
            _shortNameTracker[ip] = shortName;
        }
        catch (Exception err)
        {
            Logger.Error(StringTable.GetString(411609421), err);
        }
    }
    /// <summary>
    /// An IP with no entry is left alone, so a second call for the same IP does nothing.
    /// </summary>
    public static void RemoveSetting(string ip)
    {
        if (_shortNameTracker.ContainsKey(ip))
        {
            _shortNameTracker.Remove(ip);
        }
    }
    /// <summary>
    /// Returns null for an IP with no stored value, for example a remote whose reply carried no
    /// title.
    /// </summary>
    public static string GetSetting(string ip)
    {
        if (_shortNameTracker.ContainsKey(ip))
            return _shortNameTracker[ip];
        return null;
    }
    #endregion
    #region "Client Only Functions: what the remote offers, ask remote to send one, etc."
    /// <summary>
    /// Gets a list of FileTransfer information that the remote is offering to the client.
    /// </summary>
    /// <param name="remoteIP">the remote</param>
    /// <returns>the list of file transfer information that the remote is offering to the client</returns>
    public static List<FT_TransferInformation> GetReceivedTransfers(string remoteIP)
    {
        return _recentTransferRequestCache.GetTransfers(remoteIP);
    }
    /// <summary>
    /// Gets a list of the file transfers that the local instance is offering to send to the remote
    /// </summary>
    /// <param name="remoteIP">the remote</param>
    /// <returns>a list of file transfer information</returns>
    public static List<FT_TransferInformation> GetSentTransfers(string remoteIP)
    {
        string shortName = null;
        if (_shortNameTracker.ContainsKey(remoteIP))
            shortName = _shortNameTracker[remoteIP];

        return _recentTransferCache.GetTransfers(remoteIP);
    }
    /// <summary>
    /// Gets a list of all file transfers that the local instance is offering
    /// </summary>
    /// <returns>a list of file transfers</returns>
    public static List<FT_TransferInformation> GetAllSentTransfers()
    {
        return _recentTransferCache.GetAllTransfers();
    }
    /// <summary>
    /// Gets a list of all file transfers that remotes are offering to the local instance
    /// </summary>
    /// <returns>a list of file transfers</returns>
    public static List<FT_TransferInformation> GetAllReceivedTransfers()
    {
        return _recentTransferRequestCache.GetAllTransfers();
    }
    /// <summary>
    /// Asks the remote for just this id and picks it out of the parsed answer; the result is null
    /// when the remote is unreachable, answers nothing, or does not list the id.
    /// </summary>
    private static FT_TransferInformation getRemoteOffer(string remoteIP, Guid transferId)
    {
        Dictionary<Guid, FT_TransferInformation> dictTransferInfo = getRemoteOffers(remoteIP, transferId.ToString());
        FT_TransferInformation ftinfo = null;
        dictTransferInfo.TryGetValue(transferId, out ftinfo);
        return ftinfo;
    }
    /// <summary>
    /// A null transferId leaves the id part off the URL, so the remote is asked for its whole offer
    /// list.
    /// </summary>
    private static Dictionary<Guid, FT_TransferInformation> getRemoteOffers(string remoteIP)
    {
        return getRemoteOffers(remoteIP, null);
    }
    /// <summary>
    /// Never returns null: on any network or parse failure the empty dictionary made first comes
    /// back, which looks the same to MonitorTransfers as a remote offering nothing.
    /// </summary>
    private static Dictionary<Guid, FT_TransferInformation> getRemoteOffers(string remoteIP, string transferId)
    {
        Dictionary<Guid, FT_TransferInformation> transferInfo = new Dictionary<Guid, FT_TransferInformation>();

        int port = FileTransferService.Port;
        string responseData = string.Empty;
        try
        {
            WebRequest req;
            WebResponse response = null;
            Stream receiveStream = null;
            StreamReader readStream = null;
            //create the request
            //set the timeout
            //read the response from the remote
            //everything is in a try catch cause we create WebRequests, WebResponses, Streams, and StreamReaders that require closing
            try
            {
                // The URL is scheme, IP, port and path texts joined by concatenation; the id query
                // part is added only when an id is given.
                req = WebRequest.Create(StringTable.GetString(411625821) + remoteIP + StringTable.GetString(411619042) + port + StringTable.GetString(411615664) + (transferId == null ? string.Empty : StringTable.GetString(411625838) + transferId));
                // A null proxy sends the request straight to the remote.
                req.Proxy = null;
                req.Timeout = 2000;

                // The request starts asynchronously and its handle is waited on for at most 2000
                // ms before EndGetResponse collects the result; any exception here leaves
                // responseData empty.
                IAsyncResult asynch = req.BeginGetResponse(null, null);
                asynch.AsyncWaitHandle.WaitOne(2000, true);
                response = req.EndGetResponse(asynch);

                receiveStream = response.GetResponseStream();
                readStream = new StreamReader(receiveStream);
                responseData = readStream.ReadToEnd();
            }
            catch (Exception) { }
            finally
            {
                // Each close has its own try, so a failing close still lets the later ones run;
                // the order is reader, then stream, then response.
                try { if (readStream != null) readStream.Close(); }
                catch (Exception) { }
                try { if (receiveStream != null) receiveStream.Close(); }
                catch (Exception) { }
                try { if (response != null) response.Close(); }
                catch (Exception) { }
            }

            //if the response data isnt null or empty
            //then we have a successful response
            if (!string.IsNullOrEmpty(responseData))
            {
                // XElement.Parse throws on text that is not XML; the outer catch logs it and the
                // empty dictionary is returned.
                transferInfo = ParseOffers(responseData, remoteIP);
            }
        }
        catch (Exception err) { Logger.Error(StringTable.GetString(411609316), err); }
        return transferInfo;
    }
    /// <summary>
    /// Element names are StringTable texts, passed through EncodeLocalName so that a text that is
    /// not an XML name still makes one; a valid name stays as it is.
    /// </summary>
    private static XName OfferName(int id)
    {
        return XmlConvert.EncodeLocalName(StringTable.GetString(id));
    }
    /// <summary>
    /// The offer list the remote's service answers, as read by getRemoteOffers.
    /// </summary>
    internal static string FormatOffers(List<FT_TransferInformation> offers)
    {
        // ParseOffers does not check the root name and reads only the offer children. Each offer
        // becomes one element with four children, and XElement writes the Guid and ulong as text
        // that new Guid and ulong.Parse read back. SenderIP and Status are not written; the same
        // OfferName ids are used on both sides.
        XElement list = new XElement("offers");
        foreach (FT_TransferInformation offer in offers)
        {
            list.Add(new XElement(OfferName(411609454),
                new XElement(OfferName(411609375), offer.TransferId),
                new XElement(OfferName(411609350), offer.FileShortName),
                new XElement(OfferName(411609398), offer.FileSize),
                new XElement(OfferName(411609383), offer.RecipientIP)));
        }
        return list.ToString();
    }
    internal static Dictionary<Guid, FT_TransferInformation> ParseOffers(string responseData, string remoteIP)
    {
        // SenderIP is not in the XML, so it is filled from remoteIP, the address the list came
        // from.
        Dictionary<Guid, FT_TransferInformation> transferInfo = new Dictionary<Guid, FT_TransferInformation>();
        //parse the XML list of offered transfers
        XElement list = XElement.Parse(responseData);
        // Only direct children with the offer element name are read; any other elements are
        // ignored.
        foreach (XElement el in list.Elements(OfferName(411609454)))
        {
            // The try covers one offer at a time. A missing child (its Value then throws), a bad
            // Guid, a non-numeric size or an id already seen (Dictionary.Add throws) drops only
            // that entry, logged at debug level, so with duplicate ids the first one is kept.
            try
            {
                FT_TransferInformation ftInfo = new FT_TransferInformation();
                ftInfo.TransferId = new Guid(el.Element(OfferName(411609375)).Value);
                ftInfo.FileShortName = el.Element(OfferName(411609350)).Value;
                ftInfo.FileSize = ulong.Parse(el.Element(OfferName(411609398)).Value);
                ftInfo.RecipientIP = el.Element(OfferName(411609383)).Value;
                ftInfo.SenderIP = remoteIP;
                transferInfo.Add(ftInfo.TransferId, ftInfo);
            }
            catch (Exception err) { Logger.Debug(StringTable.GetString(411609297), err); }
        }
        return transferInfo;
    }
    /// <summary>
    /// Asks a remote for its reply and reads it from key=value lines
    /// </summary>
    /// <param name="remoteIP">the remote</param>
    /// <returns>the reply on success or null on failure</returns>
    public static StatusRecord FetchTransferReply(string remoteIP)
    {
        int port = FileTransferService.Port;
        string responseData = string.Empty;
        try
        {
            WebRequest req;
            WebResponse response = null;
            Stream receiveStream = null;
            StreamReader readStream = null;
            //create the web request
            //set the timeout
            //read the response from the remote
            //everything is in a try catch cause we create WebRequests, WebResponses, Streams, and StreamReaders that require closing
            try 
            {
                // Same fetch as getRemoteOffers with its own path and no id; a failure leaves
                // responseData empty, and the method then returns null.
                req = WebRequest.Create(StringTable.GetString(411625821) + remoteIP + StringTable.GetString(411619042) + port + StringTable.GetString(411615702));
                req.Proxy = null;
                req.Timeout = 2000;

                IAsyncResult asynch = req.BeginGetResponse(null, null);
                asynch.AsyncWaitHandle.WaitOne(2000, true);
                response = req.EndGetResponse(asynch);

                receiveStream = response.GetResponseStream();
                readStream = new StreamReader(receiveStream);
                responseData = readStream.ReadToEnd();
            }
            catch (Exception) { }
            finally
            {
                try { if (readStream != null) readStream.Close(); }
                catch (Exception) { }
                try { if (receiveStream != null) receiveStream.Close(); }
                catch (Exception) { }
                try { if (response != null) response.Close(); }
                catch (Exception) { }
            }

            //if the response data has a length
            //(i.e. isnt null or empty), we know we got a positive response
            if (! string.IsNullOrEmpty(responseData))
            {
                //split the response data into lines
                string[] lines = responseData.Split('\n');

                Dictionary<string, string> fields = new Dictionary<string,string>();
                //each line holds one key=value pair
                foreach (string line in lines)
                {
                    // Trim removes the '\r' left over from splitting on '\n', and any spaces
                    // around the pair.
                    string txt = line.Trim();
                    // Only lines with exactly one '=' are kept: "a=b" gives key a and value b,
                    // "a=" gives an empty value, and "a=b=c" splits into three parts and is
                    // skipped.
                    string[] pair = txt.Split(new char[]{'='});
                    if (pair.Length == 2)
                    {
                        // Add throws on a repeated key; the outer catch then logs it and the
                        // method returns null.
                        fields.Add(pair[0], pair[1]);
                    }
                }

                // The indexer throws KeyNotFoundException when the status key is missing, which
                // also ends in the logged null; any other status value falls through to null too.
                if (fields[StringTable.GetString(411609241)] == StringTable.GetString(411609230))
                {
                    StatusRecord retval = new StatusRecord();
                    // TryGetValue sets the out field to null when its key is absent, so a missing
                    // field comes back null instead of failing.
                    fields.TryGetValue(StringTable.GetString(411609270), out retval.Title);
                    fields.TryGetValue(StringTable.GetString(411609255), out retval.Path);
                    fields.TryGetValue(StringTable.GetString(411609256), out retval.Detail);
                    if (! string.IsNullOrEmpty(retval.Title))
                    {
                        // A non-empty title is stored for this IP, where GetSetting finds it
                        // later.
                        SetSetting(remoteIP, retval.Title);
                    }
                    // Count carries the service port used for this request.
                    retval.Count = port;
                    return retval;
                }
            }
        }
        catch (Exception err) { Logger.Error(StringTable.GetString(411609181), err); }
        return null;
    }
    #endregion
    #region fileTransfer-related things that both clients and servers have
    /// <summary>
    /// ObtainLockStream runs before the transfer is stored; ReleaseTransfer and RemoveTransfer undo
    /// it with ReleaseLockStream when the sent offer leaves the store.
    /// </summary>
    public static void StartTransfer(FT_TransferInformation transferInfo)
    {
        transferInfo.ObtainLockStream();
        bool added = _recentTransferCache.AddTransfer(transferInfo);
        MainForm mainForm = MainForm.GetInstance();
        // The delegate is made once and reused. BeginInvoke queues the firewall update on the
        // MainForm thread without waiting, and it does so even when the transfer was already
        // stored.
        if (_updateFirewallCallback == null)
        {
            _updateFirewallCallback = new TransferCallback(UpdateFirewallRules);
        }
        mainForm.BeginInvoke(_updateFirewallCallback);
        // Only a newly added transfer is announced here; MonitorTransfers announces waiting ones
        // again every 15 seconds.
        if (added)
            _registerTransferCallToRemote(transferInfo);
    }
    /// <summary>
    /// Sends the offer's id, size and short name to the recipient's service inside the URL; the
    /// reply body is never read, only closed.
    /// </summary>
    private static void _registerTransferCallToRemote(FT_TransferInformation transferInfo)
    {
        HttpWebResponse response = null;
        try
        {
            string url = StringTable.GetString(411625821) + transferInfo.RecipientIP + StringTable.GetString(411619042) + FileTransferService.Port + StringTable.GetString(411609189) + transferInfo.TransferId + StringTable.GetString(411609089) + transferInfo.FileSize + StringTable.GetString(411609136) + transferInfo.FileShortName;
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = StringTable.GetString(411616882);
            // Mono sends no Content-Length for an empty body, and a Mono peer answers 411.
            req.ContentLength = 0;
            // The 500 ms limit keeps a monitor pass short when a recipient does not answer.
            req.Timeout = 500;
            req.Proxy = null;
            response = (HttpWebResponse)req.GetResponse();
        }
        catch (WebException err)
        {
            // Timeouts and closed connections are passed over without logging; any other web
            // error, and any other exception, is logged with the recipient IP.
            if (err.Status != WebExceptionStatus.Timeout && err.Status != WebExceptionStatus.ConnectionClosed)
            {
                Logger.Error(StringTable.GetString(411609123) + transferInfo.RecipientIP, err);
            }
        }
        catch (Exception err) { Logger.Error(StringTable.GetString(411609123) + transferInfo.RecipientIP, err); }
        finally { if (response != null) response.Close(); }
    }
    /// <summary>
    /// Adds a transfer offered by a remote
    /// </summary>
    /// <param name="transferInfo"></param>
    public static void ScheduleTransfer(FT_TransferInformation transferInfo)
    {
        // The context holds the transfer so that ReceiveTransfer, bound as a parameterless
        // TransferCallback, can reach it on the UI thread.
        TransferRequestContext context = new TransferRequestContext();
        context.transfer = transferInfo;
        bool added = _recentTransferRequestCache.AddTransfer(context.transfer);
        // The UI is told only when the store reports the transfer as newly added.
        if (added)
        {
            MainForm.GetInstance().BeginInvoke(new TransferCallback(context.ReceiveTransfer));
        }
    }
    /// <summary>
    /// Clears the id from both stores; firewall rules are only removed for received transfers, and
    /// a sent one's file is released.
    /// </summary>
    public static void RemoveTransfer(Guid transferId)
    {
        // The id is looked up in each store in turn; a store that does not hold it returns null,
        // and that store's step is skipped.
        FT_TransferInformation ftInfo = _recentTransferRequestCache.RemoveTransfer(transferId);
        if (ftInfo != null)
        {
            FirewallRules.RemoveTransferRule(ftInfo);
        }
        ftInfo = _recentTransferCache.RemoveTransfer(transferId);
        if (ftInfo != null)
        {
            ftInfo.ReleaseLockStream();
        }
    }
    /// <summary>
    /// Rejects a transfer request
    /// </summary>
    /// <param name="transferInfo"></param>
    public static void RejectTransfer(FT_TransferInformation transferInfo)
    {
        // The status is set before the request, so the transfer reads REJECTED even when the
        // remote cannot be reached.
        transferInfo.Status = FT_Status.REJECTED;
        HttpWebResponse response = null;
        try
        {
            // Goes to RecipientIP, so it serves transfers this instance sent;
            // NotifySenderOfTransfer uses the same path toward SenderIP for received ones.
            string url = StringTable.GetString(411625821) + transferInfo.RecipientIP + StringTable.GetString(411619042) + FileTransferService.Port + StringTable.GetString(411610048) + transferInfo.TransferId;
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = StringTable.GetString(411616882);
            // Mono sends no Content-Length for an empty body, and a Mono peer answers 411.
            req.ContentLength = 0;
            req.Timeout = 500;
            req.Proxy = null;
            response = (HttpWebResponse)req.GetResponse();
        }
        catch (Exception err)
        {
            // Unlike _registerTransferCallToRemote, every failure is logged here, timeouts
            // included.
            Logger.Error(StringTable.GetString(411610094) + transferInfo.RecipientIP, err);
        }
        finally
        {
            if (response != null)
                response.Close();
        }
        // Runs after the request whatever its outcome: it removes the sent offer and releases its
        // file.
        ReleaseTransfer(transferInfo);            
    }
    /// <summary>
    /// Tells the sender about a transfer and archives it
    /// </summary>
    /// <param name="transferInfo"></param>
    public static void NotifySenderOfTransfer(FT_TransferInformation transferInfo)
    {
        HttpWebResponse response = null;
        try
        {
            // The message carries only the transfer id, sent with an empty body to the sender's
            // service.
            string url = StringTable.GetString(411625821) + transferInfo.SenderIP + StringTable.GetString(411619042) + FileTransferService.Port + StringTable.GetString(411610048) + transferInfo.TransferId;
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = StringTable.GetString(411616882);
            // Mono sends no Content-Length for an empty body, and a Mono peer answers 411.
            req.ContentLength = 0;
            req.Timeout = 500;
            req.Proxy = null;
            response = (HttpWebResponse)req.GetResponse();
        }
        catch (Exception err)
        {
            Logger.Error(StringTable.GetString(411616868) + transferInfo.SenderIP, err);
        }
        finally
        {
            if (response != null)
                response.Close();
        }
        // Archiving happens whether or not the sender was reached.
        ArchiveTransfer(transferInfo);
    }
    public static void ArchiveTransfer(FT_TransferInformation transferInfo)
    {
        // Only the received store is changed; closing the dialog is queued on the MainForm thread
        // through the context, which carries the transfer to the parameterless callback.
        TransferArchiveContext context = new TransferArchiveContext();
        context.transfer = transferInfo;
        _recentTransferRequestCache.RemoveTransfer(context.transfer);
        MainForm.GetInstance().BeginInvoke(new TransferCallback(context.CloseTransferDialog));
    }
    public static void ReleaseTransfer(FT_TransferInformation transferInfo)
    {
        // Counterpart of StartTransfer: drops the sent offer, then releases the lock stream
        // StartTransfer obtained.
        _recentTransferCache.RemoveTransfer(transferInfo);
        transferInfo.ReleaseLockStream();
    }
    /// <summary>
    /// Fetches the offered file from the sender's service into the cache folder. On success the
    /// transfer is COMPLETE and FileName is the received copy; otherwise it is FAILURE.
    /// </summary>
    internal static bool DownloadTransfer(FT_TransferInformation transfer)
    {
        // TRANSFERRING is set first, so MonitorTransfers, which handles only WAITING transfers,
        // leaves this one alone during the download.
        transfer.Status = FT_Status.TRANSFERRING;
        // The cache folder and the id are joined by plain concatenation, so Directories.Cache must
        // end in a separator for the file to land inside that folder.
        string path = Directories.Cache + transfer.TransferId.ToString();
        try
        {
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(Directories.Cache);
            // No timeout is set here, so the request uses the HttpWebRequest default.
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(FileTransferService.GetContentUrl(transfer.SenderIP, transfer.TransferId));
            req.Proxy = null;
            using (WebResponse response = req.GetResponse())
            using (Stream content = response.GetResponseStream())
            using (FileStream file = File.Create(path))
            {
                // File.Create replaces any earlier file of the same name; the using blocks close
                // the file before the status becomes COMPLETE.
                content.CopyTo(file);
            }
            // FileName changes only on success; after a failure it keeps its earlier value.
            transfer.FileName = path;
            transfer.Status = FT_Status.COMPLETE;
            return true;
        }
        catch (Exception err)
        {
            Logger.Error("Could not receive transfer " + transfer.TransferId + " from " + transfer.SenderIP, err);
            transfer.Status = FT_Status.FAILURE;
            // A partly written file is deleted, so a failed download leaves nothing in the cache.
            if (File.Exists(path))
                File.Delete(path);
            return false;
        }
    }
    #endregion
    /// <summary>
    /// Runs forever on the thread from the static constructor: one pass, then a 15 second sleep. A
    /// pass takes longer when remotes are slow, since each request waits up to its timeout.
    /// </summary>
    private static void MonitorTransfers()
    {
        while (true)
        {
            //go through the offered transfers that are still waiting:
            //drop the ones whose file is gone and register the others again
            foreach (string remoteIP in _recentTransferCache.GetRemoteIPs())
            {
                List<FT_TransferInformation> ftInfoList = _recentTransferCache.GetTransfers(remoteIP);
                foreach (FT_TransferInformation ftInfo in ftInfoList)
                {
                    // The status and file checks run under the transfer's own lock; the
                    // announcement is made after the lock is released, so a slow recipient does
                    // not hold it.
                    lock (ftInfo)
                    {
                        if (ftInfo.Status != FT_Status.WAITING)
                            continue;
                        // A waiting offer whose file is gone cannot be sent, so it is released
                        // instead of announced.
                        if (! File.Exists(ftInfo.FileName))
                        {
                            ReleaseTransfer(ftInfo);
                            continue;
                        }
                    }
                    _registerTransferCallToRemote(ftInfo);
                }
            }
            //go through the received transfers that are still waiting
            //and compare them with what the remote still offers
            foreach (string remoteIP in _recentTransferRequestCache.GetRemoteIPs())
            {
                // One request per remote fetches its whole offer list; if that request fails, the
                // dictionary is empty and every waiting transfer from that remote is archived
                // below.
                Dictionary<Guid, FT_TransferInformation> dictTransferInfo = getRemoteOffers(remoteIP);
                List<FT_TransferInformation> ftInfoList = _recentTransferRequestCache.GetTransfers(remoteIP);
                foreach (FT_TransferInformation ftInfo in ftInfoList)
                {
                    lock (ftInfo)
                    {
                        if (ftInfo.Status != FT_Status.WAITING)
                            continue;
                        FT_TransferInformation remoteInfo = null;
                        dictTransferInfo.TryGetValue(ftInfo.TransferId, out remoteInfo);
                        // An id the remote no longer lists is archived, which removes it from the
                        // received store and closes its dialog.
                        if (remoteInfo == null)
                        {
                            Logger.Debug(StringTable.GetString(411609992) + ftInfo.TransferId.ToString());
                            ArchiveTransfer(ftInfo);
                        }
                        else if (remoteInfo.Status == FT_Status.FAILURE)
                        {
                            // A FAILURE in the remote's entry is copied to the local transfer,
                            // which is then no longer WAITING and is skipped on later passes.
                            ftInfo.Status = FT_Status.FAILURE;
                        }
                    }
                }
            }
            Thread.Sleep(15000);
        }
    }
    /// <summary>
    /// Only forgets the dialog for this id; the transfer stores are left unchanged.
    /// </summary>
    internal static void RemoveFromCache(FT_TransferInformation ftInfo)
    {
        lock (_transferDialogs)
        {
            if (_transferDialogs.ContainsKey(ftInfo.TransferId))
                _transferDialogs.Remove(ftInfo.TransferId);
        }
    }
    #region cleanup of received and sent transfers
    /// <summary>
    /// Ends every transfer whatever its status. Received ones are reported to their sender and
    /// archived; sent ones are reported to their recipient as rejected and released. Each store
    /// stays locked for its whole loop, and each network call can take up to 500 ms.
    /// </summary>
    internal static void CancelAllTransfers()
    {
        lock (_recentTransferRequestCache)
        {
            List<FT_TransferInformation> list = _recentTransferRequestCache.GetAllTransfers();
            foreach (FT_TransferInformation ftInfo in list)
            {
                NotifySenderOfTransfer(ftInfo);
            }
        }
        lock (_recentTransferCache)
        {
            List<FT_TransferInformation> list = _recentTransferCache.GetAllTransfers();
            foreach (FT_TransferInformation ftInfo in list)
            {
                RejectTransfer(ftInfo);
            }
        }
    }
    /// <summary>
    /// Works like CancelAllTransfers but only for transfers in COMPLETE, FAILURE or REJECTED;
    /// transfers in any other status stay.
    /// </summary>
    internal static void CleanUpFinishedTransfers()
    {
        lock (_recentTransferRequestCache)
        {
            List<FT_TransferInformation> ftInfoList = _recentTransferRequestCache.GetAllTransfers();
            foreach (FT_TransferInformation ftInfo in ftInfoList)
            {
                if (ftInfo.Status == FT_Status.COMPLETE || ftInfo.Status == FT_Status.FAILURE || ftInfo.Status == FT_Status.REJECTED)
                    NotifySenderOfTransfer(ftInfo);
            }
        }
        lock (_recentTransferCache)
        {
            List<FT_TransferInformation> ftInfoList = _recentTransferCache.GetAllTransfers();
            foreach (FT_TransferInformation ftInfo in ftInfoList)
            {
                if (ftInfo.Status == FT_Status.COMPLETE || ftInfo.Status == FT_Status.FAILURE || ftInfo.Status == FT_Status.REJECTED)
                    RejectTransfer(ftInfo);
            }
        }
    }
    #endregion
    /// <summary>
    /// Wraps FirewallRules.UpdateRules in the parameterless shape of TransferCallback, so
    /// StartTransfer can queue it with BeginInvoke.
    /// </summary>
    private static void UpdateFirewallRules()
    {
        FirewallRules.UpdateRules();
    }
    #region stores of transfers
    private partial class TransferStoreBase
    {
        /// <summary>
        /// A two-level map: an outer string key groups transfers, and the inner map finds each one
        /// by its transfer id.
        /// </summary>
        private Dictionary<string, Dictionary<Guid, FT_TransferInformation>> _files = new Dictionary<string, Dictionary<Guid, FT_TransferInformation>>();
    }
    private sealed class ReceivedTransferStore : TransferStoreBase { }
    private sealed partial class TransferRequestContext
    {
        /// <summary>
        /// Set before the context's method is queued, since TransferCallback passes no arguments.
        /// </summary>
        public FT_TransferInformation transfer;
    }
    private sealed class SentTransferStore : TransferStoreBase { }
    private sealed partial class TransferArchiveContext
    {
        public FT_TransferInformation transfer;
    }
    /// <summary>
    /// Takes no arguments and returns nothing, matching what MainForm.BeginInvoke is given in this
    /// class.
    /// </summary>
    private delegate void TransferCallback();
    #endregion
}
/// <summary>
/// The OK and Cancel buttons carry DialogResult values, so when the form is shown with ShowDialog a
/// click closes it with that result; the caller then reads the entries with GetUserName and
/// GetPassword.
/// </summary>
public sealed class CredentialsDialog : System.Windows.Forms.Form
{
    #region Windows Forms Designer generated code
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Label UserNameLabel;
    private System.Windows.Forms.Label PasswordLabel;
    private System.Windows.Forms.TextBox ftnfUsernameTextBox;
    private System.Windows.Forms.TextBox ftnfPasswordTextBox;
    private System.Windows.Forms.Button bCancel;
    private System.Windows.Forms.Button bOKAY;

    #endregion
    #region constructors and destructors
    public CredentialsDialog()
    {
        InitializeComponent();
    }
    #endregion
    #region methods overridden from the base class
    /// <summary>
    /// Disposes the designer's component container when called from Dispose, then lets the base
    /// form dispose its controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
            if (components != null)
                components.Dispose();
        base.Dispose(disposing);
    }
    #endregion
    #region methods
    /// <summary>
    /// Places the controls on a 4 by 4 table in which column 1 and row 2 take all spare space. The
    /// labels sit left of text boxes that span three columns, and the two buttons sit at the bottom
    /// right. The password box shows '•' for each character, and tab order runs user name,
    /// password, OK, Cancel.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CredentialsDialog));
        this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
        this.bCancel = new System.Windows.Forms.Button();
        this.UserNameLabel = new System.Windows.Forms.Label();
        this.PasswordLabel = new System.Windows.Forms.Label();
        this.ftnfUsernameTextBox = new System.Windows.Forms.TextBox();
        this.ftnfPasswordTextBox = new System.Windows.Forms.TextBox();
        this.bOKAY = new System.Windows.Forms.Button();
        this.tableLayoutPanel1.SuspendLayout();
        this.SuspendLayout();
        // 
        // tableLayoutPanel1
        // 
        this.tableLayoutPanel1.ColumnCount = 4;
        this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanel1.Controls.Add(this.bCancel, 2, 3);
        this.tableLayoutPanel1.Controls.Add(this.UserNameLabel, 0, 0);
        this.tableLayoutPanel1.Controls.Add(this.PasswordLabel, 0, 1);
        this.tableLayoutPanel1.Controls.Add(this.ftnfUsernameTextBox, 1, 0);
        this.tableLayoutPanel1.Controls.Add(this.ftnfPasswordTextBox, 1, 1);
        this.tableLayoutPanel1.Controls.Add(this.bOKAY, 3, 3);
        this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
        this.tableLayoutPanel1.Name = StringTable.GetString(411626702);
        this.tableLayoutPanel1.RowCount = 4;
        this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanel1.Size = new System.Drawing.Size(244, 109);
        this.tableLayoutPanel1.TabIndex = 0;
        // 
        // bCancel
        // 
        this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.bCancel.Dock = System.Windows.Forms.DockStyle.Right;
        this.bCancel.Location = new System.Drawing.Point(85, 83);
        this.bCancel.Name = StringTable.GetString(411620920);
        this.bCancel.Size = new System.Drawing.Size(75, 23);
        this.bCancel.TabIndex = 3;
        this.bCancel.Text = StringTable.GetString(411627275);
        this.bCancel.UseVisualStyleBackColor = true;
        // 
        // UserNameLabel
        // 
        this.UserNameLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.UserNameLabel.AutoSize = true;
        this.UserNameLabel.Location = new System.Drawing.Point(3, 6);
        this.UserNameLabel.Name = StringTable.GetString(411626630);
        this.UserNameLabel.Size = new System.Drawing.Size(55, 13);
        this.UserNameLabel.TabIndex = 0;
        this.UserNameLabel.Text = StringTable.GetString(411620907);
        // 
        // PasswordLabel
        // 
        this.PasswordLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.PasswordLabel.AutoSize = true;
        this.PasswordLabel.Location = new System.Drawing.Point(3, 32);
        this.PasswordLabel.Name = StringTable.GetString(411626578);
        this.PasswordLabel.Size = new System.Drawing.Size(53, 13);
        this.PasswordLabel.TabIndex = 1;
        this.PasswordLabel.Text = StringTable.GetString(411609560);
        // 
        // ftnfUsernameTextBox
        // 
        this.ftnfUsernameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
        this.tableLayoutPanel1.SetColumnSpan(this.ftnfUsernameTextBox, 3);
        this.ftnfUsernameTextBox.Location = new System.Drawing.Point(64, 3);
        this.ftnfUsernameTextBox.Name = StringTable.GetString(411609545);
        this.ftnfUsernameTextBox.Size = new System.Drawing.Size(177, 20);
        this.ftnfUsernameTextBox.TabIndex = 0;
        // 
        // ftnfPasswordTextBox
        // 
        this.ftnfPasswordTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
        this.tableLayoutPanel1.SetColumnSpan(this.ftnfPasswordTextBox, 3);
        this.ftnfPasswordTextBox.Location = new System.Drawing.Point(64, 29);
        this.ftnfPasswordTextBox.Name = StringTable.GetString(411609594);
        this.ftnfPasswordTextBox.PasswordChar = '•';
        this.ftnfPasswordTextBox.Size = new System.Drawing.Size(177, 20);
        this.ftnfPasswordTextBox.TabIndex = 1;
        // 
        // bOKAY
        // 
        this.bOKAY.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.bOKAY.Dock = System.Windows.Forms.DockStyle.Right;
        this.bOKAY.Location = new System.Drawing.Point(166, 83);
        this.bOKAY.Name = StringTable.GetString(411609495);
        this.bOKAY.Size = new System.Drawing.Size(75, 23);
        this.bOKAY.TabIndex = 2;
        this.bOKAY.Text = StringTable.GetString(411627407);
        this.bOKAY.UseVisualStyleBackColor = true;
        // 
        // CredentialsDialog
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(244, 109);
        this.Controls.Add(this.tableLayoutPanel1);
        this.Icon = ((System.Drawing.Icon)(resources.GetObject(StringTable.GetString(411626448))));
        this.Name = StringTable.GetString(411609498);
        this.Text = StringTable.GetString(411609522);
        this.tableLayoutPanel1.ResumeLayout(false);
        this.tableLayoutPanel1.PerformLayout();
        this.ResumeLayout(false);

    }
    /// <summary>
    /// Returns the text as typed, which may be empty; nothing here checks it.
    /// </summary>
    public string GetUserName()
    {
        return ftnfUsernameTextBox.Text;
    }
    /// <summary>
    /// Returns the real text of the password box; PasswordChar changes only what is shown.
    /// </summary>
    public string GetPassword()
    {
        return ftnfPasswordTextBox.Text;
    }
    #endregion
}
