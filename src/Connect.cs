using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Extensibility;
using EnvDTE;

namespace InvAddInWiz7
{
	/// <summary>
	///   The object for implementing an Add-in.
	/// </summary>
	/// <seealso class='IDTExtensibility2' />
	[GuidAttribute("5CFE4EDD-D471-4427-AC73-F27CC0F0856D"), ProgId("InvAddInWiz7.Connect")]
	public partial class Connect : IDTExtensibility2, IDTCommandTarget
	{
        /// <summary>
        /// Constants the update and settings code refers to. The version is written as
        /// comma-separated numbers.
        /// </summary>
        public const String LiveUpdateKey = "[Inventor .NET Wizards]";
        public const String LiveUpdateVersion = "11, 0, 0, 0";
        public const String AddInCompany = "Autodesk";
        public const String AddInProductName = "Inventor .NET Wizards";
        public const String AddInBaseConfigName = "settings";
        public const String szLiveUpateInstructionsUrl = "http://updates.example/liveupdate/devcon.txt";

		private EnvDTE._DTE mApplicationObject;
		private EnvDTE.AddIn mAddInInstance;

		/// <summary>
		/// Layout handed to OleCreatePictureIndirect. The handle fields are declared as int,
		/// matching the int handles used by the imports below.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, CharSet = CharSet.Auto )]
			internal struct PICTDESC 
		{
			//Picture Types
			public int cbSizeOfStruct;
			public int picType;
			public int hbitmap;
			public int hpal;
			public int reserved;
		}

		const int HH_DISPLAY_TOPIC = 0;
		const int HH_DISPLAY_INDEX = 2;
		const int HH_KEYWORD_LOOKUP = 13;
		const int HH_HELP_CONTEXT = 15;

		[System.Runtime.InteropServices.DllImport( "kernel32.dll" )]
		public static extern int LoadLibrary(string moduleName);

		[System.Runtime.InteropServices.DllImport( "kernel32.dll" )]
		public static extern bool FreeLibrary(int hModule);

		[System.Runtime.InteropServices.DllImport( "user32.dll" )]
		public static extern int LoadBitmap(int hInstance,  IntPtr name);

		[System.Runtime.InteropServices.DllImport( "gdi32.dll" )]
		public static extern int DeleteObject(int hObject);

		[System.Runtime.InteropServices.DllImport( "olepro32.dll" )]
		internal static extern unsafe int OleCreatePictureIndirect(PICTDESC *pictdesc, Guid *iidref, bool own, ref stdole.IPictureDisp picdisp_ptr);

        [System.Runtime.InteropServices.DllImport( "hhctrl.ocx" )]
        private static extern bool HtmlHelp(IntPtr hwndCaller, string pszFile, int uCommand, int dwData);

		public Connect()
		{
		}

		/// <summary>
		///      Implements the OnConnection method of the IDTExtensibility2 interface.
		///      Receives notification that the Add-in is being loaded.
		/// </summary>
		/// <param term='application'>
		///      Root object of the host application.
		/// </param>
		/// <param term='connectMode'>
		///      Describes how the Add-in is being loaded.
		/// </param>
		/// <param term='addInInst'>
		///      Object representing this Add-in.
		/// </param>
		/// <seealso class='IDTExtensibility2' />
		public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
		{
			mApplicationObject = (EnvDTE._DTE)application;
			mAddInInstance = (EnvDTE.AddIn)addInInst;

            // Command bars are built only in the UI setup connect mode, not on every load.
            if( connectMode == ext_ConnectMode.ext_cm_UISetup )
 			{
				// delete existing CommandBars to remove any left over from an uncontrolled program close,
				// which needs to do this because it's Add-In custom commandbars also remain after close
				EnvDTE.Commands cmds = mApplicationObject.Commands;
				Microsoft.VisualStudio.CommandBars._CommandBars cmdBars = (Microsoft.VisualStudio.CommandBars._CommandBars)mApplicationObject.CommandBars;

				try
				{
					// Bars with this name left over from an earlier session are removed first, so
					// the bar is not duplicated when it is created again below.
					IEnumerator cbs = cmdBars.GetEnumerator();
					while ( cbs.MoveNext() == true)
					{
						Microsoft.VisualStudio.CommandBars.CommandBar CmdBar = (Microsoft.VisualStudio.CommandBars.CommandBar)cbs.Current;
						if (CmdBar.Name == "Inventor AddIn")
						{
							cmds.RemoveCommandBar( CmdBar );
						}
					}
				}
				catch {	}	// these bars don't exist yet, thats ok

				try
				{	// create a new command menu between the Tools & Window
					Microsoft.VisualStudio.CommandBars.CommandBar oTool = cmdBars["Tools"];

                    Microsoft.VisualStudio.CommandBars.CommandBar cmdPopup =  null;
                    // The temporary toolbar is created unprotected so users can customize it.
                    // cmdPopup stays null, so each command goes only onto this bar.
                    Microsoft.VisualStudio.CommandBars.CommandBar cmdbaraddin = (Microsoft.VisualStudio.CommandBars.CommandBar)mApplicationObject.Commands.AddCommandBar( "Inventor AddIn", vsCommandBarType.vsCommandBarTypeToolbar, null, 0 );
                    cmdbaraddin.Protection = Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoProtection;

					// The numbers are bitmap ids for the command icons, and the command names must
					// match the "InvAddInWiz7.Connect." strings checked in QueryStatus and Exec.
					CreateAddInCommand( cmdPopup, cmdbaraddin, "InvCmds",
						                "Inventor Commands ...", 111 );

					CreateAddInCommand( cmdPopup, cmdbaraddin, "LiveUpdate",
						                "LiveUpdate...", 120 );

					CreateAddInCommand( cmdPopup, cmdbaraddin, "InvHelp",
						                "Inventor API Help...", 117 );

					CreateAddInCommand( cmdPopup, cmdbaraddin, "Config",
						                "AddIn Configuration...", 118 );

					CreateAddInCommand( cmdPopup, cmdbaraddin, "AboutBox",
						                "About InvAddInWiz7...", 119 );
				}
				catch( Exception e )
				{
					MessageBox.Show( e.ToString(), "" );
				}
            }
		}// OnConnection

		/// <summary>
		///     Implements the OnDisconnection method of the IDTExtensibility2 interface.
		///     Receives notification that the Add-in is being unloaded.
		/// </summary>
		/// <param term='disconnectMode'>
		///      Describes how the Add-in is being unloaded.
		/// </param>
		/// <param term='custom'>
		///      Array of parameters that are host application specific.
		/// </param>
		/// <seealso class='IDTExtensibility2' />
		public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom)
		{
		}

		/// <summary>
		///      Implements the OnAddInsUpdate method of the IDTExtensibility2 interface.
		///      Receives notification that the collection of Add-ins has changed.
		/// </summary>
		/// <param term='custom'>
		///      Array of parameters that are host application specific.
		/// </param>
		/// <seealso class='IDTExtensibility2' />		
		public void OnAddInsUpdate(ref System.Array custom)
		{
		}

		/// <summary>
		///      Implements the OnStartupComplete method of the IDTExtensibility2 interface.
		///      Receives notification that the host application has completed loading.
		/// </summary>
		/// <param term='custom'>
		///      Array of parameters that are host application specific.
		/// </param>
		/// <seealso class='IDTExtensibility2' />
		public void OnStartupComplete(ref System.Array custom)
		{
		}

		/// <summary>
		///      Implements the OnBeginShutdown method of the IDTExtensibility2 interface.
		///      Receives notification that the host application is being unloaded.
		/// </summary>
		/// <param term='custom'>
		///      Array of parameters that are host application specific.
		/// </param>
		/// <seealso class='IDTExtensibility2' />
		public void OnBeginShutdown(ref System.Array custom)
		{
		}

		/// <summary>
		///     Implements the QueryStatus method of the IDTCommandTarget interface.
		///     This is called when the command's availability is updated.
		/// </summary>
		/// <param term='commandName'>
		///      The name of the command to determine state for.
		/// </param>
		/// <param term='neededText'>
		///      Text that is needed for the command.
		/// </param>
		/// <param term='status'>
		///      The state of the command in the user interface.
		/// </param>
		/// <param term='commandText'>
		///      Text requested by the neededText parameter.
		/// </param>
		/// <seealso class='Exec' />
		public void QueryStatus(string commandName, EnvDTE.vsCommandStatusTextWanted neededText, ref EnvDTE.vsCommandStatus status, ref object commandText)
		{
			// Every command this add-in registers is always enabled. Status is left untouched for
			// any other name.
			if( neededText == EnvDTE.vsCommandStatusTextWanted.vsCommandStatusTextWantedNone )
			{
				if( commandName == "InvAddInWiz7.Connect.InvCmds" )
				{
					status = vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported;
				}

				if( commandName == "InvAddInWiz7.Connect.LiveUpdate" )
				{
					status = vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported;
				}

				if( commandName == "InvAddInWiz7.Connect.InvHelp" )
				{
					status = vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported;
				}

				if( commandName == "InvAddInWiz7.Connect.Config" )
				{
					status = vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported;
				}

				if( commandName == "InvAddInWiz7.Connect.AboutBox" )
				{
					status = vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported;
                }
            }
		}

		/// <summary>
		///      Implements the Exec method of the IDTCommandTarget interface.
		///      This is called when the command is invoked.
		/// </summary>
		/// <param term='commandName'>
		///      The name of the command to execute.
		/// </param>
		/// <param term='executeOption'>
		///      Describes how the command should be run.
		/// </param>
		/// <param term='varIn'>
		///      Parameters passed from the caller to the command handler.
		/// </param>
		/// <param term='varOut'>
		///      Parameters passed from the command handler to the caller.
		/// </param>
		/// <param term='handled'>
		///      Informs the caller if the command was handled or not.
		/// </param>
		/// <seealso class='Exec' />
		public void Exec(string commandName, EnvDTE.vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
		{
			handled = false;
			if( executeOption == vsCommandExecOption.vsCommandExecOptionDoDefault )
			{
				if( commandName == "InvAddInWiz7.Connect.InvCmds" )
				{
					handled = true;
					new InvCommandController( mApplicationObject ).Exec( varIn, varOut );
                    return;
				}

				if( commandName == "InvAddInWiz7.Connect.LiveUpdate" )
				{
					handled = true;
                    RunLiveUpdate();
                    return;
				}

				// Opens the API help file that the settings name.
				if( commandName == "InvAddInWiz7.Connect.InvHelp" )
				{
					handled = true;
					HtmlHelp( mApplicationObject.MainWindow.HWnd, Settings.Get( "ApiHelpFile", "" ), HH_DISPLAY_TOPIC, 0 );
					return;
				}

				if( commandName == "InvAddInWiz7.Connect.Config" )
				{
					handled = true;
					mApplicationObject.ExecuteCommand( "Tools.Options", "" );
					return;
				}

				if( commandName == "InvAddInWiz7.Connect.AboutBox" )
				{
					handled = true;

					AboutBox d = new AboutBox();

					// there's got to be a better way ...
					d.mPath = mAddInInstance.SatelliteDllPath;
					// The install folder is the part of the satellite DLL path before the
					// "InvAddInWiz7" segment. The character just before that segment, the
					// separator, is dropped. If the name is absent, IndexOf returns -1 and
					// Substring throws.
					int i = d.mPath.IndexOf("InvAddInWiz7");
					d.mPath = d.mPath.Substring( 0, i-1 );

					d.ShowDialog();
					d.Dispose();
				}
			}			
		}

        protected void RunLiveUpdate()
        {
            // The dialog is modeless, so this method returns at once and the dialog stays open on
            // its own.
            InvAddInWiz7.Web.LiveUpdateDlg d = new Web.LiveUpdateDlg();

            // Show comes first so the window exists before it is reparented to the host main
            // window.
            d.Show();   // so it has a window to parent it

            // find the parent to use the above window to act as parent
            d.Parent = Control.FromHandle(mApplicationObject.MainWindow.HWnd);
            d.BringToFront();
        }

	}// Connect
}//namespace
