using EnvDTE;
using Microsoft.VisualStudio.CommandBars;

namespace InvAddInWiz7
{
	public partial class Connect
	{
		/// <summary>
		/// Adds the named command to the IDE, its icon being bitmap bitmapId of the satellite DLL,
		/// and puts a control for it at the end of the bar, and of the popup when there is one.
		/// </summary>
		protected void CreateAddInCommand( CommandBar popup, CommandBar bar, string name, string buttonText, int bitmapId )
		{
			object[] contextGUIDS = new object[] { };
			Command cmd = mApplicationObject.Commands.AddNamedCommand( mAddInInstance, name, buttonText, buttonText,
				false, bitmapId, ref contextGUIDS,
				(int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled );

			cmd.AddControl( bar, bar.Controls.Count + 1 );
			if( popup != null )
				cmd.AddControl( popup, popup.Controls.Count + 1 );
		}
	}
}
