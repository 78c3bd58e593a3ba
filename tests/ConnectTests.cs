/*
 * Checks the add-in's command wiring in the DevEnv IDE: connecting builds a toolbar of five
 * buttons in place of any bar already under that name, QueryStatus enables exactly the five
 * command names and leaves any other status untouched, and Config is handled by executing
 * Tools.Options. Each test starts its own Ide through Host, either on a copied sample folder or
 * with Host.Start.
 */
using System.Linq;
using DevEnv;
using EnvDTE;
using Microsoft.VisualStudio.CommandBars;
using Xunit;

namespace InvAddInWiz7.Tests
{
	public class ConnectTests
	{
		/// <summary>
		/// Short names of the five commands; QueryStatus is asked for each with the
		/// InvAddInWiz7.Connect. prefix.
		/// </summary>
		static readonly string[] names = { "InvCmds", "LiveUpdate", "InvHelp", "Config", "AboutBox" };

		[Fact]
		public void UISetupReplacesLeftoverBarWithToolbarOfFiveCommands()
		{
			Ide ide = new Ide( Host.CopySample() );
			// A bar with the toolbar's name exists before Connect, so NotSame below proves Connect
			// replaced it with a new Bar rather than reusing it.
			Bar leftover = new Bar { Name = "Inventor AddIn" };
			ide.CommandBars.All.Add( leftover );
			ide.Connect();

			Bar bar = (Bar)ide.CommandBars.All.Single( b => b.Name == "Inventor AddIn" );
			Assert.NotSame( leftover, bar );
			Assert.Equal( vsCommandBarType.vsCommandBarTypeToolbar, bar.Type );
			Assert.Equal( MsoBarProtection.msoBarNoProtection, bar.Protection );
			// Each button is reduced to name|text|tooltip|bitmap, so order and all four properties
			// are compared in one assertion.
			var buttons = bar.Controls.All.Cast<BarButton>().Select( c => c.Command )
				.Select( c => c.Name + "|" + c.ButtonText + "|" + c.Tooltip + "|" + c.Bitmap );
			Assert.Equal( new[] {
				"InvAddInWiz7.Connect.InvCmds|Inventor Commands ...|Inventor Commands ...|111",
				"InvAddInWiz7.Connect.LiveUpdate|LiveUpdate...|LiveUpdate...|120",
				"InvAddInWiz7.Connect.InvHelp|Inventor API Help...|Inventor API Help...|117",
				"InvAddInWiz7.Connect.Config|AddIn Configuration...|AddIn Configuration...|118",
				"InvAddInWiz7.Connect.AboutBox|About InvAddInWiz7...|About InvAddInWiz7...|119" }, buttons );
		}

		[Fact]
		public void QueryStatusEnablesTheFiveAndLeavesOtherNames()
		{
			IDTCommandTarget target = (IDTCommandTarget)Host.Start().AddIn;
			object text = null;
			foreach( string name in names )
			{
				vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
				target.QueryStatus( "InvAddInWiz7.Connect." + name, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text );
				Assert.Equal( vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported, status );
			}
			// Latched is not a status QueryStatus gives the five, so finding it unchanged shows an
			// unknown name is left alone.
			vsCommandStatus other = vsCommandStatus.vsCommandStatusLatched;
			target.QueryStatus( "InvAddInWiz7.Connect.Other", vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref other, ref text );
			Assert.Equal( vsCommandStatus.vsCommandStatusLatched, other );
		}

		[Fact]
		public void ConfigRunsToolsOptions()
		{
			Ide ide = Host.Start();
			bool handled = false;
			// Host.Output captures what the run writes, and the executed IDE command is logged
			// there.
			string output = Host.Output( () => handled = ide.Run( "InvAddInWiz7.Connect.Config" ) );
			Assert.True( handled );
			Assert.Contains( "ExecuteCommand: Tools.Options", output );
		}
	}
}
