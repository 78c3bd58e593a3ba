using System;
using EnvDTE;
using System.Windows.Forms;
using Microsoft.VisualStudio.VCCodeModel;

namespace InvAddInWiz7
{
	/// <summary>
	/// The InvCommandsBase class defines the the base command class from which each
	/// version specific command class (VC6 AND VC7) are derived.
	/// </summary>

	public class InvCommandsBase
	{
		/// <summary>
		/// the Visual Studio object
		/// </summary>
		protected EnvDTE._DTE devenv = null;
		/// <summary>
		/// the project that will contain the command manager
		/// </summary>
		protected Project project = null;

		protected InvCommandsBase()
		{}

		/// <summary>
		/// constructor.
		/// </summary>
		protected InvCommandsBase(EnvDTE._DTE devenvObj, EnvDTE.Project project)
		{
			devenv = devenvObj;

			this.project = project;
		}
		/// <summary>
		/// reads the commands out of the command manager implementation file
		/// </summary>
		public virtual bool ReadCommands() { return true; }
		/// <summary>
		/// takes the commands in the dictionary and writes them to the implementation file
		/// </summary>
		public virtual bool WriteCommands() { return true; }

		/// <summary>
		/// Searches every item of the project recursively and returns all matches of the regular
		/// expression key.
		/// </summary>
		protected String[] FindAllInProject( string key )
		{
			return FindAllInProjectItems( key, project.ProjectItems );
		}
		protected String[] FindAllInProjectItems( string key, EnvDTE.ProjectItems prjItems )
		{
			string[] prjSa = new string[0];
			string[] sa;

			// Folder items are recursed into, so matches in nested folders are gathered in item
			// order.
			foreach( EnvDTE.ProjectItem pi in prjItems )
			{
				// VC7 kind for folder
				if( pi.Kind == "{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}" )
				{
					sa = FindAllInProjectItems( key, pi.ProjectItems );
				}
				else
				{
					sa = FindAllInFile( key, pi );
				}

				if( sa != null && sa.Length > 0 )
					prjSa = Utils.ConcatStringArrays(prjSa, sa);
			}

			return prjSa;
		}
		protected String[] FindAllInFile( string key, EnvDTE.ProjectItem prjItem )
		{
			string[] sa = new string[0];

			// only physical files are searched, folders are skipped
			if( prjItem.Kind == "{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}" ||
				prjItem.Kind != "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}" )
				return sa;

			// C#, VB and VC code models
			if( prjItem.FileCodeModel == null ||
				( prjItem.FileCodeModel.Language != "{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}"
				&& prjItem.FileCodeModel.Language != "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}"
				&& prjItem.FileCodeModel.Language != "{B5E9BD32-6D3E-4B5D-925E-8A43B79820B4}") )
				return sa;

			Window opWin = null;
			EnvDTE.EditPoint sp = null, ep = null;
			EnvDTE.TextRanges txtRgs = null;

			// For non-VC code models the text is read through the document, which may open a
			// window; the VC model is read directly.
			if( prjItem.FileCodeModel.Language != "{B5E9BD32-6D3E-4B5D-925E-8A43B79820B4}" )
			{
				bool bPrjItemDocOpen = prjItem.Document != null;
				opWin = Utils.GetProjectItemWindow( prjItem );

				EnvDTE.TextDocument txtDoc = (TextDocument) prjItem.Document.Object( "TextDocument" );
				sp = txtDoc.StartPoint.CreateEditPoint();
				ep = txtDoc.EndPoint.CreateEditPoint();

				// If the document was already open before this call, its window is left open; only
				// a window opened here is closed later.
				if( bPrjItemDocOpen )
					opWin = null;
			}
			else
			{
				VCFileCodeModel vcFCM = (VCFileCodeModel) prjItem.FileCodeModel;
				if( vcFCM == null )
					return sa;

				sp = vcFCM.StartPoint.CreateEditPoint();
				ep = vcFCM.EndPoint.CreateEditPoint();
			}

			while( sp.FindPattern( key, (int) vsFindOptions.vsFindOptionsRegularExpression,
				ref ep, ref txtRgs ) )
			{
				// Each match adds the whole matched span from sp to ep as one string.
				sa = Utils.ConcatStringArrays(sa, sp.GetText(ep));

				// move the start to the end and do a find again
				sp.MoveToAbsoluteOffset( ep.AbsoluteCharOffset );
			}

			// Closes a window opened only for the search, saving any changes.
			if( opWin != null )
				opWin.Close( vsSaveChanges.vsSaveChangesYes );

			return sa;
		}
	}
}
