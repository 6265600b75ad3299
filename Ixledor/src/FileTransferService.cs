using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Ixledor.ui.FileTransfer;
using log4net;
using static Ixledor.BuildProps;

/// <summary>
/// Answers the file-transfer requests of peers on Port: the reply, the list of our offers, an
/// offer registered by a peer, a closed transfer, and the content of an offered file. The request
/// paths are the StringTable texts the client (FileTransferManager) puts after the port. It listens
/// on the build setting fileTransferHost.
/// </summary>
internal sealed class FileTransferService
{
    private static readonly ILog log = LogManager.GetLogger(typeof(FileTransferService));

    public static int Port = 8907;

    /// <summary>
    /// The path of the content request; the four others are StringTable texts.
    /// </summary>
    private const string ContentPath = "content?id=";

    private static FileTransferService instance;
    private HttpListener listener;

    public static FileTransferService GetInstance()
    {
        lock (typeof(FileTransferService))
        {
            if (instance == null)
                instance = new FileTransferService();
            return instance;
        }
    }

    public static string GetContentUrl(string host, Guid transferId)
    {
        return "http://" + host + ":" + Port + "/" + ContentPath + transferId;
    }

    public bool IsRunning()
    {
        return listener != null && listener.IsListening;
    }

    /// <summary>
    /// A port that cannot be opened is logged and leaves the service as it was.
    /// </summary>
    public void Start()
    {
        if (IsRunning())
            return;
        try
        {
            HttpListener starting = new HttpListener();
            starting.Prefixes.Add("http://" + Props.fileTransferHost + ":" + Port + "/");
            starting.Start();
            starting.BeginGetContext(new AsyncCallback(OnRequest), starting);
            listener = starting;
        }
        catch (Exception err)
        {
            log.Error("File transfer service could not start on port " + Port, err);
        }
    }

    public void Stop()
    {
        if (listener != null)
            listener.Close();
        listener = null;
    }

    private void OnRequest(IAsyncResult result)
    {
        HttpListener running = (HttpListener)result.AsyncState;
        HttpListenerContext context;
        try
        {
            context = running.EndGetContext(result);
            running.BeginGetContext(new AsyncCallback(OnRequest), running);
        }
        catch (Exception)
        {
            // the listener was stopped
            return;
        }
        try
        {
            Answer(context.Request, context.Response);
        }
        catch (Exception err)
        {
            log.Error("File transfer request failed: " + context.Request.RawUrl, err);
            context.Response.StatusCode = 500;
        }
        finally
        {
            context.Response.Close();
        }
    }

    /// <summary>
    /// The path after the port without its leading slashes, so it matches whether or not the
    /// StringTable text starts with one.
    /// </summary>
    private static string PathText(int id)
    {
        return StringTable.GetString(id).TrimStart('/');
    }

    /// <summary>
    /// The unescaped text of url between the StringTable texts start and end (to the end of url when
    /// end is 0).
    /// </summary>
    private static string Between(string url, int start, int end)
    {
        int from = url.IndexOf(PathText(start)) + PathText(start).Length;
        int to = end == 0 ? url.Length : url.IndexOf(StringTable.GetString(end), from);
        return Uri.UnescapeDataString(url.Substring(from, to - from));
    }

    private void Answer(HttpListenerRequest request, HttpListenerResponse response)
    {
        string url = request.RawUrl.TrimStart('/');
        string remoteIP = request.RemoteEndPoint.Address.ToString();
        if (url.StartsWith(PathText(411609189)))
        {
            FT_TransferInformation offer = new FT_TransferInformation();
            offer.TransferId = new Guid(Between(url, 411609189, 411609089));
            offer.FileSize = ulong.Parse(Between(url, 411609089, 411609136));
            offer.FileShortName = Between(url, 411609136, 0);
            offer.SenderIP = remoteIP;
            offer.RecipientIP = request.LocalEndPoint.Address.ToString();
            FileTransferManager.ScheduleTransfer(offer);
        }
        else if (url.StartsWith(PathText(411610048)))
        {
            FileTransferManager.RemoveTransfer(new Guid(Between(url, 411610048, 0)));
        }
        else if (url.StartsWith(PathText(411615664)))
        {
            string transferId = url.Length > PathText(411615664).Length ? Between(url, 411625838, 0) : null;
            Write(response, FileTransferManager.FormatOffers(FindOffers(remoteIP, transferId)));
        }
        else if (url.StartsWith(PathText(411615702)))
        {
            Write(response, StringTable.GetString(411609241) + "=" + StringTable.GetString(411609230) + "\n"
                + StringTable.GetString(411609270) + "=" + Environment.MachineName + "\n");
        }
        else if (url.StartsWith(ContentPath))
        {
            List<FT_TransferInformation> offers = FindOffers(remoteIP, url.Substring(ContentPath.Length));
            if (offers.Count == 0)
            {
                response.StatusCode = 404;
                return;
            }
            using (FileStream file = new FileStream(offers[0].FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                response.ContentLength64 = file.Length;
                file.CopyTo(response.OutputStream);
            }
        }
        else
        {
            response.StatusCode = 404;
        }
    }

    /// <summary>
    /// Our offers to the remote, or only the one with the given id.
    /// </summary>
    private static List<FT_TransferInformation> FindOffers(string remoteIP, string transferId)
    {
        return FileTransferManager.GetSentTransfers(remoteIP).FindAll(o => transferId == null || o.TransferId == new Guid(transferId));
    }

    private static void Write(HttpListenerResponse response, string text)
    {
        byte[] data = Encoding.UTF8.GetBytes(text);
        response.ContentLength64 = data.Length;
        response.OutputStream.Write(data, 0, data.Length);
    }
}
