/*
 * Drives the AboutBox and InvHelp commands. The about dialog must show the folder above the add-in
 * dll. InvHelp runs in a separate DevEnv process with a settings file naming a help file, and must
 * hand that file to HtmlHelp. The child's standard output is read on a task, so a hung process
 * fails after a minute instead of blocking the test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace InvAddInWiz7.Tests
{
	public class HelpAboutTests
	{
		[Fact]
		public void AboutBoxShowsTheFolderOfTheSatelliteDll()
		{
			string text = null, path = null;
			DevEnv.Ide ide = Host.Start();
			Host.Drive( () => Assert.True( ide.Run( "InvAddInWiz7.Connect.AboutBox" ) ), ( "AboutBox", about =>
			{
				text = about.Controls["info"].Text;
				// mPath is read off the open form before Close.
				path = ( (AboutBox)about ).mPath;
				about.Close();
			} ) );
			// the part of the path before "InvAddInWiz7"
			string dll = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "InvAddInWiz7.dll" );
			// The cut is at the first occurrence of the name, minus its separator, so
			// /x/bin/InvAddInWiz7.dll gives /x/bin; a base directory that itself contains the name
			// would give a shorter path.
			Assert.Equal( dll.Substring( 0, dll.IndexOf( "InvAddInWiz7" ) - 1 ), path );
			Assert.Equal( "Inventor .NET Wizards\nVersion 11, 0, 0, 0\nAutodesk\n\nInstalled in " + path, text );
		}

		[Fact]
		public void InvHelpHandsTheConfiguredFileToHtmlHelp()
		{
			string help = Path.Combine( Host.TempFolder(), "api.chm" );
			Host.WriteSettings( "ApiHelpFile = " + help );
			ProcessStartInfo start = new ProcessStartInfo( "mono", "DevEnv.exe \"" + Host.CopySample() + "\" /command InvAddInWiz7.Connect.InvHelp" );
			start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			using( Process ide = Process.Start( start ) )
			{
				try
				{
					Task<string> shown = Task.Run( () =>
					{
						string line;
						// Lines before the first HtmlHelp line are skipped; if output ends first,
						// null is returned and the equality below fails.
						while( ( line = ide.StandardOutput.ReadLine() ) != null && !line.StartsWith( "HtmlHelp" ) ) { }
						return line;
					} );
					Assert.True( shown.Wait( 60000 ) );
					Assert.Equal( "HtmlHelp: " + help + " (command 0)", shown.Result );
				}
				finally
				{
					// Killed whether or not the assertions pass, so no IDE process outlives the
					// test.
					ide.Kill();
				}
			}
		}
	}
}
