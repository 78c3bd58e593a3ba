namespace InvAddInWiz7.WebDownload
{
    using System;
    using System.IO;
    using System.Net;
    using System.Collections;
    using System.Threading;

	/// <summary>
	/// Turns an asynchronous web request into a blocking call. The calling thread waits on allDone
	/// while the request and read callbacks run on pool threads, so only one download should be in
	/// flight per instance at a time.
	/// </summary>
	public class WebDownload
	{
		internal const int BUFFER_SIZE = 1024;
		public ManualResetEvent allDone = new ManualResetEvent( false );

        public byte[] Download( String url, DownloadProgressHandler progressCB )
        {
            // The event is shared across calls, so it has to be reset before each request or
            // WaitOne would return at once after an earlier download.
            allDone.Reset();

            Uri httpSite = new Uri( url );
            WebRequest webRequest = WebRequest.Create( httpSite );

            DownloadInfo downloadInfo = new DownloadInfo();
            downloadInfo.Request = webRequest;
            downloadInfo.ProgressCallback += progressCB;

            webRequest.BeginGetResponse( new AsyncCallback( ResponseCallback ), downloadInfo );

            allDone.WaitOne();  // thread blocks until download is complete, failed or aborted

            if( downloadInfo.error != null )
                throw new WebException( downloadInfo.error.Message, downloadInfo.error );

            if( downloadInfo.aborted )
                return null;    // the caller wanted to cancel the download

            // The fast buffer may have grown by doubling, so it is trimmed to the bytes actually
            // received. For example, a 3000 byte body in a 4096 byte buffer becomes 3000 bytes.
            if( downloadInfo.useFastBuffers )
            {
                byte[] fastBuffer = downloadInfo.dataBufferFast;
                if( fastBuffer.Length != downloadInfo.bytesProcessed )
                {
                    Array.Resize( ref fastBuffer, downloadInfo.bytesProcessed );
                    downloadInfo.dataBufferFast = fastBuffer;
                }
                return fastBuffer;
            }

            // convert the array list to a byte array used as the return value
            byte[] dataBuffer = new byte[ downloadInfo.dataBufferSlow.Count ];
            for( int i=0; i<downloadInfo.dataBufferSlow.Count; i++ )
                dataBuffer[i] = (byte)downloadInfo.dataBufferSlow[i];

            return dataBuffer;
        }

		private void ResponseCallback( IAsyncResult ar )
		{
            DownloadInfo downloadInfo = (DownloadInfo)ar.AsyncState;
          try
          {
            WebRequest webRequest = downloadInfo.Request;
            WebResponse resp = webRequest.EndGetResponse( ar );

            // allocate space to read the http response
            string lenString = resp.Headers["Content-Length"];
            long contentLength;
			// The length is used only when it is present, numeric and fits an int. Otherwise bytes
			// go into an ArrayList one at a time and dataLength keeps its default.
			if( lenString != null && long.TryParse( lenString, out contentLength ) &&
                contentLength >= 0 && contentLength <= int.MaxValue )
			{
				downloadInfo.dataLength = (int)contentLength;
                // The first allocation is capped at BUFFER_SIZE and grows on demand, so a wrong
                // Content-Length cannot force one huge allocation. For example, a declared length
                // of 500 allocates 500 bytes and 5000 allocates 1024.
                downloadInfo.dataBufferFast = new byte[ Math.Min( downloadInfo.dataLength, BUFFER_SIZE ) ];
			}
			else
			{
                downloadInfo.useFastBuffers = false;
                downloadInfo.dataBufferSlow = new ArrayList( BUFFER_SIZE );
			}

            // kick off asynchronous buffer fills
            Stream responseStream = resp.GetResponseStream();
			downloadInfo.ResponseStream = responseStream;
			responseStream.BeginRead( downloadInfo.BufferRead, 0, BUFFER_SIZE, new AsyncCallback( ReadCallBack ), downloadInfo );
          }
          catch( Exception e )
          {
            Fail( downloadInfo, e );
          }
            return;
		}//ResponseCallback

		private void ReadCallBack( IAsyncResult asyncResult )
		{
            DownloadInfo downloadInfo = (DownloadInfo)asyncResult.AsyncState;
          try
          {
            Stream responseStream = downloadInfo.ResponseStream;
			int read = responseStream.EndRead( asyncResult );

            // A read of zero marks the end of the stream. Every other path either starts another
            // read or aborts.
            if( read > 0 )
			{
                if( downloadInfo.useFastBuffers )
                {
                    EnsureFastCapacity( downloadInfo, downloadInfo.bytesProcessed + read );
                    Array.Copy( downloadInfo.BufferRead, 0, downloadInfo.dataBufferFast, downloadInfo.bytesProcessed, read );
                }
                else
                    for( int i=0; i<read; i++ )
                        downloadInfo.dataBufferSlow.Add( downloadInfo.BufferRead[i] );

                downloadInfo.bytesProcessed += read;

                // call back client to report download progress previously received bytes
                if( downloadInfo.ProgressCallback != null &&
                    downloadInfo.ProgressCallback( downloadInfo.bytesProcessed, downloadInfo.dataLength ) == false )
                {
                    // the download is being aborted, close the stream
                    responseStream.Close();
                    downloadInfo.aborted = true;
                    allDone.Set();      // make the main download thread unblock and exit
                    return;
                }

                // continue download, open connection for another read request
                responseStream.BeginRead( downloadInfo.BufferRead, 0, BUFFER_SIZE, new AsyncCallback( ReadCallBack ), downloadInfo );
                return;
			}

            // no more bytes received, clean up and return
			responseStream.Close();
            allDone.Set();
          }
          catch( Exception e )
          {
            Fail( downloadInfo, e );
          }
		}//readCallback

        // a callback that throws keeps the error for Download, closes the response and unblocks it
        private void Fail( DownloadInfo downloadInfo, Exception e )
        {
            downloadInfo.error = e;
            if( downloadInfo.ResponseStream != null )
                downloadInfo.ResponseStream.Close();
            else if( e is WebException && ((WebException)e).Response != null )
                ((WebException)e).Response.Close();
            allDone.Set();
        }

        // grow the fast buffer as data arrives so it always holds the received bytes
        private static void EnsureFastCapacity( DownloadInfo downloadInfo, int required )
        {
            byte[] buffer = downloadInfo.dataBufferFast;
            if( required <= buffer.Length )
                return;

            // Doubling keeps the copy cost linear. If doubling would pass int.MaxValue, the size
            // falls back to exactly what is required.
            long size = Math.Max( (long)required, (long)buffer.Length * 2 );
            if( size > int.MaxValue )
                size = required;

            Array.Resize( ref buffer, (int)size );
            downloadInfo.dataBufferFast = buffer;
        }
    }//WebDownload
}
