/*
 * Declares the callback types used to report web download results.
 */
namespace InvAddInWiz7.WebDownload
{
	public delegate void DownloadCompleteHandler( byte[] dataDownloaded );
    /// <summary>
    /// Returning false stops the download, and Download then returns null.
    /// </summary>
    public delegate bool DownloadProgressHandler(int bytesRead, int totalBytes);
}
