/*
 * Wraps statically linked native download functions keyed by URL. Construction starts the
 * download, Done and CheckDone poll the native side and store completion in isDone and any error
 * in errorCode, and Cancel passes the same URL back.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class ISARFileDownloader
{
    [DllImport ("__Internal")]
    private static extern void ISARStartFileDownloader (string url);

    [DllImport ("__Internal")]
    private static extern bool ISARFileDownloaderCompleted (string url, ref int error);

    [DllImport ("__Internal")]
    private static extern void ISARFileDownloaderCancel (string url);

    public bool isDone = false;
    public int errorCode = 0;
    public string fileuURL;
    public int index;

    public ISARFileDownloader (string url)
    {
        fileuURL = url;
        ISARStartFileDownloader (fileuURL);
    }

    public bool Done{
        get {
            // Each read polls native code again and refreshes errorCode by reference.
            isDone = ISARFileDownloaderCompleted (fileuURL, ref errorCode);
            return isDone;
        }

    }

    public void Cancel ()
    {
        ISARFileDownloaderCancel (fileuURL);
    }

    public void CheckDone ()
    {
        isDone = ISARFileDownloaderCompleted (fileuURL, ref errorCode);
    }

}
