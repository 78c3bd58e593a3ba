using System;
using System.IO;
using EnvDTE;
using System.Windows.Forms;
using Microsoft.VisualStudio.VCCodeModel;

namespace InvAddInWiz7
{
	/// <summary>
	/// the InvVC6Cmds class derives off of the InvCommandsBase class to define the
	/// VC6 specific implementation for a command manager.
	/// </summary>
	public class InvVC6Cmds : InvCommandsBase
	{
		public InvVC6CmdDefs		projectDefs;
		
		protected InvVC6Cmds():base()
		{}

		public InvVC6Cmds( EnvDTE._DTE devenvObj, EnvDTE.Project project )
			:base(devenvObj, project)
		{ }

		public override bool ReadCommands()
		{
			// The server file is named after the add-in, which can differ from the project name.
			string addinName = GetVC6AddInServerName( project );

			EnvDTE.ProjectItem serverPi = project.ProjectItems.Item( addinName + ".cpp" );
			if( serverPi == null )
				return false;

			projectDefs = new InvVC6CmdDefs();
			projectDefs.projectName = project.Name;
			projectDefs.addinName = addinName;
			projectDefs.project	= project;

			// Returns false without creating definitions when the server source file is not in the
			// project.
			return projectDefs.LoadDefinitions( serverPi );
		}
		/// <summary>
		/// Rewrites the add-in's server source and header from the definitions when any changed.
		/// </summary>
		public override bool WriteCommands()
		{
			if( projectDefs.IsDirty() )
				projectDefs.ImplementDefinitions( project.ProjectItems.Item( projectDefs.addinName + ".cpp" ), projectDefs.addinName );
			return true;
		}
		/// <summary>
		/// Looks first for a WIZARDS_ADDINNAME assignment in the project's main .cpp file, then in
		/// the .prj file next to the project; returns an empty string if neither gives a name.
		/// </summary>
		static public String GetVC6AddInServerName( Project prj )
		{
			EnvDTE.ProjectItem pi;
			pi = prj.ProjectItems.Item( prj.Name + ".cpp" );
			if( pi == null )
				return "";

			VCFileCodeModel pffcm = (VCFileCodeModel) pi.FileCodeModel;
			EnvDTE.EditPoint sp = pffcm.StartPoint.CreateEditPoint();
			EnvDTE.EditPoint ep = pffcm.EndPoint.CreateEditPoint();
			EnvDTE.TextRanges txtRgs = null;

			bool bFnd = sp.FindPattern( "\\s*WIZARDS_ADDINNAME\\s*=\\s*[a-zA-Z0-9_]+\\s*$", (int) vsFindOptions.vsFindOptionsRegularExpression, ref ep, ref txtRgs );
			if( bFnd )
			{
				String str = sp.GetText( ep );
				// Keeps only the identifier after the first '=', trimmed of surrounding
				// whitespace.
				str = str.Substring( str.IndexOf('=') + 1).Trim();
				return str;
			}

			// otherwise read the add-in name from the project's .prj file
			try
			{
				string prjFullFname = prj.FullName;
				// Removes the last 7 characters of the project's full path before appending
				// ".prj".
				prjFullFname = prjFullFname.Substring( 0, prjFullFname.Length - 7 );
				using( StreamReader sr = File.OpenText( prjFullFname + ".prj" ) )
				{
					while( sr.Peek() > -1 )
					{
						string prjLine = sr.ReadLine();
						// Requires more than 11 characters, so a name of one character after
						// "ADDINNAME=" is not accepted.
						if( prjLine.Length > 11 && prjLine.Substring( 0, 10 ) == "ADDINNAME=" )
						{
							return prjLine.Substring(10).Trim();
						}
					}
				}
			}
			catch
			{}

			return "";
		}
	}
}
