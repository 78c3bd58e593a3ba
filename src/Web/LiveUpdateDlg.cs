using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace InvAddInWiz7.Web
{
	/// <summary>
	/// Modeless dialog that reads the update instructions from the configured server, says whether
	/// the installed version is current, and downloads a newer one into the user's temp folder.
	/// </summary>
	public class LiveUpdateDlg : Form
	{
		private Label status;
		private ProgressBar progress;
		private Button downloadButton;
		private Button cancelButton;
		// the file the instructions offer
		private string fileUrl = null;
		private bool busy = false;
		private volatile bool cancelled = false;

		public LiveUpdateDlg()
		{
			status = new Label();
			status.Name = "status";
			status.SetBounds( 12, 12, 376, 48 );
			progress = new ProgressBar();
			progress.SetBounds( 12, 64, 376, 16 );
			downloadButton = new Button();
			downloadButton.Name = "downloadButton";
			downloadButton.Text = "Download";
			downloadButton.Enabled = false;
			downloadButton.SetBounds( 232, 90, 75, 23 );
			downloadButton.Click += delegate { Fetch( fileUrl, Save ); };
			cancelButton = new Button();
			cancelButton.Name = "cancelButton";
			cancelButton.Text = "Cancel";
			cancelButton.SetBounds( 313, 90, 75, 23 );
			// cancels a running download, else closes
			cancelButton.Click += delegate { if( busy ) cancelled = true; else Close(); };

			this.Text = "LiveUpdate";
			this.ClientSize = new Size( 400, 125 );
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Controls.AddRange( new Control[] { status, progress, downloadButton, cancelButton } );
			this.FormClosing += delegate { cancelled = true; };
			this.Load += delegate { Fetch( Settings.Get( "LiveUpdateUrl", Connect.szLiveUpateInstructionsUrl ), ShowInstructions ); };
		}

		/// <summary>
		/// Downloads url on another thread, as Download blocks until done, and hands the data to
		/// done on this dialog's thread.
		/// </summary>
		private void Fetch( string url, Action<byte[]> done )
		{
			busy = true;
			cancelled = false;
			downloadButton.Enabled = false;
			progress.Value = 0;
			status.Text = "Downloading " + url + " ...";
			Thread worker = new Thread( delegate()
			{
				byte[] data = null;
				string error = null;
				try
				{
					data = new WebDownload.WebDownload().Download( url, Progress );
				}
				catch( Exception e )
				{
					error = e.Message;
				}
				Post( delegate
				{
					busy = false;
					if( error != null )
						status.Text = "The update server can't be reached: " + error;
					else if( data == null )
						status.Text = "The download was cancelled.";
					else
					{
						try
						{
							done( data );
						}
						catch( Exception e )
						{
							status.Text = e.Message;
						}
					}
				} );
			} );
			worker.IsBackground = true;
			worker.Start();
		}

		private bool Progress( int bytesRead, int totalBytes )
		{
			Post( delegate
			{
				status.Text = bytesRead + ( totalBytes < 0 ? "" : " of " + totalBytes ) + " bytes received";
				if( totalBytes > 0 )
					progress.Value = (int)( 100L * Math.Min( bytesRead, totalBytes ) / totalBytes );
			} );
			return !cancelled;
		}

		// runs action on this dialog's thread unless the dialog is gone
		private void Post( MethodInvoker action )
		{
			if( !IsDisposed )
				BeginInvoke( action );
		}

		/// <summary>
		/// Reads version= and url= under the line LiveUpdateKey and compares the version offered
		/// with the installed one, number by number.
		/// </summary>
		private void ShowInstructions( byte[] data )
		{
			string version = null;
			bool inSection = false;
			fileUrl = null;
			foreach( string raw in Encoding.UTF8.GetString( data ).Split( '\n' ) )
			{
				string line = raw.Trim();
				if( line.StartsWith( "[" ) )
					inSection = line == Connect.LiveUpdateKey;
				else if( inSection && line.StartsWith( "version=" ) )
					version = line.Substring( 8 );
				else if( inSection && line.StartsWith( "url=" ) )
					fileUrl = line.Substring( 4 );
			}
			if( version == null || fileUrl == null )
			{
				status.Text = "The update server offers nothing for " + Connect.LiveUpdateKey + ".";
				return;
			}

			string[] offered = Utils.SplitAndTrim( ",", version );
			string[] installed = Utils.SplitAndTrim( ",", Connect.LiveUpdateVersion );
			int diff = 0;
			for( int i = 0; diff == 0 && i < Math.Max( offered.Length, installed.Length ); i++ )
				diff = ( i < offered.Length ? int.Parse( offered[i] ) : 0 ) - ( i < installed.Length ? int.Parse( installed[i] ) : 0 );

			if( diff <= 0 )
				status.Text = "The installed version " + Connect.LiveUpdateVersion + " is current.";
			else
			{
				status.Text = "Version " + version + " is offered; the installed one is " + Connect.LiveUpdateVersion + ".";
				downloadButton.Enabled = true;
			}
		}

		private void Save( byte[] data )
		{
			string path = Path.Combine( Path.GetTempPath(), Path.GetFileName( new Uri( fileUrl ).LocalPath ) );
			File.WriteAllBytes( path, data );
			status.Text = "Saved to " + path;
		}
	}
}
