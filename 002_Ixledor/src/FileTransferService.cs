using System;

/// <summary>
/// Answers the file-transfer requests of peers.
/// </summary>
internal sealed class FileTransferService
{
    public static int Port = 0;

    public static FileTransferService GetInstance() { throw new NotImplementedException(); }
    public bool IsRunning() { throw new NotImplementedException(); }
    public void Start() { throw new NotImplementedException(); }
    public void Stop() { throw new NotImplementedException(); }
}
