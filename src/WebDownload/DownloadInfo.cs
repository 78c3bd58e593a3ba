namespace InvAddInWiz7.WebDownload
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Net;

	/// <summary>
	/// State of one download, handed from WebDownload.Download through the request and read
	/// callbacks.
	/// </summary>
	public class DownloadInfo
	{
		public WebRequest Request;
		public Stream ResponseStream;
		public DownloadProgressHandler ProgressCallback;
		public byte[] BufferRead = new byte[ WebDownload.BUFFER_SIZE ];
		public bool aborted = false;
		// the exception a callback met; Download throws it on the calling thread
		public Exception error = null;
		// true until a response has no usable Content-Length
		public bool useFastBuffers = true;
		public byte[] dataBufferFast;
		public ArrayList dataBufferSlow;
		public int bytesProcessed = 0;
		// the declared length, -1 while unknown
		public int dataLength = -1;
	}
}
