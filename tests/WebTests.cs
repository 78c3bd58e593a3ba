/*
 * Tests WebDownload and the LiveUpdate dialog against an HttpListener on a free loopback port that
 * serves byte arrays from the pages dictionary. A background thread answers each request with a
 * fixed-length or chunked body, or 404 for unknown paths; tests add pages before downloading, and
 * closing the server leaves nothing listening. LiveUpdate writes the settings, runs the command
 * and pumps messages until the dialog's status settles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using InvAddInWiz7.Web;
using Xunit;

namespace InvAddInWiz7.Tests
{
	/// <summary>
	/// WebDownload and the LiveUpdate dialog against a web server on 127.0.0.1.
	/// </summary>
	public class WebTests : IDisposable
	{
		readonly HttpListener server = new HttpListener();
		readonly string url = "http://127.0.0.1:" + FreePort() + "/";
		readonly Dictionary<string, byte[]> pages = new Dictionary<string, byte[]>();
		/// <summary>
		/// 5000 patterned bytes, long enough for the tests to expect more than one progress report.
		/// </summary>
		readonly byte[] body = Enumerable.Range( 0, 5000 ).Select( i => (byte)( i * 7 ) ).ToArray();

		public WebTests()
		{
			// Both transfer modes and the setup file serve the same body.
			pages["/fixed"] = pages["/chunked"] = pages["/InvAddInWiz7Setup.bin"] = body;
			server.Prefixes.Add( url );
			server.Start();
			new Thread( Serve ) { IsBackground = true }.Start();
		}

		public void Dispose()
		{
			server.Close();
		}

		static int FreePort()
		{
			// Port 0 lets the system pick a free port, released again before the server binds it.
			TcpListener probe = new TcpListener( IPAddress.Loopback, 0 );
			probe.Start();
			int port = ( (IPEndPoint)probe.LocalEndpoint ).Port;
			probe.Stop();
			return port;
		}

		void Serve()
		{
			try
			{
				while( true )
				{
					HttpListenerContext context = server.GetContext();
					byte[] page;
					// Only exact paths are served; anything else gets 404 with an empty body.
					if( !pages.TryGetValue( context.Request.Url.AbsolutePath, out page ) )
						context.Response.StatusCode = 404;
					else
					{
						// Only /chunked is sent without a Content-Length.
						context.Response.SendChunked = context.Request.Url.AbsolutePath == "/chunked";
						if( !context.Response.SendChunked )
							context.Response.ContentLength64 = page.Length;
						context.Response.OutputStream.Write( page, 0, page.Length );
					}
					context.Response.Close();
				}
			}
			catch( Exception ) { }  // the listener was closed
		}

		[Fact]
		public void DownloadReturnsTheWholeBodyAndReportsProgress()
		{
			foreach( string page in new[] { "fixed", "chunked" } )
			{
				List<int[]> progress = new List<int[]>();
				byte[] data = new WebDownload.WebDownload().Download( url + page, ( read, total ) => { progress.Add( new[] { read, total } ); return true; } );
				Assert.Equal( body, data );
				Assert.True( progress.Count > 1 );
				// The last report is 5000 read of 5000 when the length is known, and -1 as the
				// total for the chunked page.
				Assert.Equal( new[] { 5000, page == "fixed" ? 5000 : -1 }, progress.Last() );
			}
		}

		[Fact]
		public void ProgressReturningFalseCancelsAndAServerNotThereThrows()
		{
			// A callback returning false makes Download return null.
			Assert.Null( new WebDownload.WebDownload().Download( url + "fixed", ( read, total ) => false ) );
			server.Close();
			// With the listener closed, the request fails with WebException; null is accepted as
			// the callback.
			Assert.Throws<WebException>( () => new WebDownload.WebDownload().Download( url + "fixed", null ) );
		}

		// LiveUpdate in the IDE stand-in, the settings pointing it at this server
		static string LiveUpdate( string instructionsUrl, Func<Form, string, bool> step = null )
		{
			Host.WriteSettings( "LiveUpdateUrl=" + instructionsUrl );
			Assert.True( Host.Start().Run( "InvAddInWiz7.Connect.LiveUpdate" ) );
			Form dlg = Application.OpenForms.OfType<LiveUpdateDlg>().Single();
			try
			{
				string status = "";
				// Polls for up to 20 seconds, every 10 ms, pumping messages so the dialog can
				// update its status.
				for( DateTime end = DateTime.Now.AddSeconds( 20 ); DateTime.Now < end; Thread.Sleep( 10 ) )
				{
					Application.DoEvents();
					status = dlg.Controls["status"].Text;
					// Stops on the first status that is neither downloading nor received, unless
					// step returns true, which keeps polling after it acts.
					if( !status.StartsWith( "Downloading" ) && !status.EndsWith( "received" ) && ( step == null || !step( dlg, status ) ) )
						break;
				}
				return status;
			}
			finally
			{
				dlg.Close();
			}
		}

		void Instructions( string version )
		{
			// Another product's section comes first, so the dialog must pick the section named by
			// LiveUpdateKey.
			pages["/update.txt"] = Encoding.UTF8.GetBytes( "[Other Product]\nversion=99, 0\n\n" + Connect.LiveUpdateKey
				+ "\nversion=" + version + "\nurl=" + url + "InvAddInWiz7Setup.bin\n" );
		}

		[Fact]
		public void LiveUpdateDownloadsANewerVersion()
		{
			Instructions( "11, 0, 1, 0" );
			string saved = Path.Combine( Path.GetTempPath(), "InvAddInWiz7Setup.bin" );
			// Deleted so the comparison can't pass on a file left by an earlier run.
			File.Delete( saved );
			string status = LiveUpdate( url + "update.txt", ( dlg, text ) =>
			{
				if( !text.StartsWith( "Version 11, 0, 1, 0 is offered" ) )
					return false;
				( (Button)dlg.Controls["downloadButton"] ).PerformClick();
				return true;
			} );
			Assert.Equal( "Saved to " + saved, status );
			Assert.Equal( body, File.ReadAllBytes( saved ) );
		}

		[Fact]
		public void LiveUpdateSaysTheSameVersionIsCurrent()
		{
			// Written without spaces, yet reported as the same version as the installed 11, 0, 0,
			// 0.
			Instructions( "11,0,0,0" );
			Assert.Equal( "The installed version 11, 0, 0, 0 is current.", LiveUpdate( url + "update.txt" ) );
		}

		[Fact]
		public void LiveUpdateSaysAMissingSectionOrServer()
		{
			// Only another product's section, none for this add-in.
			pages["/update.txt"] = Encoding.UTF8.GetBytes( "[Other Product]\nversion=99, 0\n" );
			Assert.StartsWith( "The update server offers nothing", LiveUpdate( url + "update.txt" ) );
			// With the listener closed, the instructions can't be fetched at all.
			server.Close();
			Assert.StartsWith( "The update server can't be reached", LiveUpdate( url + "update.txt" ) );
		}
	}
}
