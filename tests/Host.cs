using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevEnv;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace InvAddInWiz7.Tests
{
	/// <summary>
	/// Starts the add-in in the IDE stand-in as a user does, on a copy of the sample solution,
	/// with the settings in a folder of the test's own.
	/// </summary>
	public static class Host
	{
		static Host()
		{
			Environment.SetEnvironmentVariable( "XDG_CONFIG_HOME", TempFolder() );
		}

		public static string TempFolder()
		{
			string folder = Path.Combine( Path.GetTempPath(), "InvAddInWiz7.Tests", Guid.NewGuid().ToString( "N" ) );
			Directory.CreateDirectory( folder );
			return folder;
		}

		public static string CopySample()
		{
			string to = TempFolder();
			string from = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "Sample" );
			foreach( string file in Directory.GetFiles( from, "*", SearchOption.AllDirectories ) )
			{
				string target = Path.Combine( to, file.Substring( from.Length + 1 ) );
				Directory.CreateDirectory( Path.GetDirectoryName( target ) );
				File.Copy( file, target );
			}
			return to;
		}

		public static Ide Start( string folder = null )
		{
			Ide ide = new Ide( folder ?? CopySample() );
			ide.Connect();
			return ide;
		}

		public static void WriteSettings( params string[] lines )
		{
			Directory.CreateDirectory( Path.GetDirectoryName( Settings.FileName ) );
			File.WriteAllLines( Settings.FileName, lines );
		}

		public static string Output( Action action )
		{
			TextWriter saved = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut( output );
			try { action(); }
			finally { Console.SetOut( saved ); }
			return output.ToString();
		}

		/// <summary>
		/// Runs start, which may show modal forms, and runs each step on the newest open form
		/// once a form of the step's type name is the newest. A form that no step takes is
		/// closed after a while, so that a failing run ends.
		/// </summary>
		public static void Drive( Action start, params (string form, Action<Form> act)[] steps )
		{
			int next = 0;
			Exception failure = null;
			DateTime stepped = DateTime.Now;
			Timer timer = new Timer { Interval = 50 };
			timer.Tick += delegate
			{
				Form top = Application.OpenForms.Cast<Form>().LastOrDefault();
				if( next >= steps.Length || top == null || top.GetType().Name != steps[next].form )
					return;
				stepped = DateTime.Now;
				try { steps[next++].act( top ); }
				catch( Exception e ) { failure = failure ?? e; top.Close(); }
			};
			// the timer does not tick while a step waits for a modal form
			System.Threading.Timer watchdog = new System.Threading.Timer( state =>
			{
				Form top = Application.OpenForms.Cast<Form>().LastOrDefault();
				if( top == null || !top.Modal || DateTime.Now < stepped.AddSeconds( 15 ) )
					return;
				failure = failure ?? new TimeoutException( "No step takes " + top.GetType().Name );
				stepped = DateTime.Now;
				top.BeginInvoke( (Action)top.Close );
			}, null, 1000, 1000 );
			timer.Start();
			try { start(); }
			finally { timer.Dispose(); watchdog.Dispose(); }
			if( failure != null )
				throw failure;
			Assert.Equal( steps.Length, next );
		}

		public static T Field<T>( object owner, string name )
		{
			return (T)owner.GetType().GetField( name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance ).GetValue( owner );
		}

		public static void Call( object owner, string method, params object[] args )
		{
			owner.GetType().GetMethod( method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance ).Invoke( owner, args );
		}

		public static void Key( Control control, Keys key )
		{
			Call( control, "OnKeyDown", new KeyEventArgs( key ) );
		}
	}
}
