/*
 * Lets the user review and apply add-in commands for the active solution projects. Exec asks
 * DispatchCpp for a command reader for each C++ project. DispatchCpp picks an InvVC7Cmds reader
 * when a top-level class derives from CApplicationAddInServerImpl, and otherwise an InvVC6Cmds
 * reader when the main .cpp holds the commands-map marker. The readers are stored by project index
 * and passed by reference to the dialog. After OK, each reader writes its commands, and a command
 * double-clicked in the dialog has its handler shown in the editor.
 */
using System;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.VisualStudio.VCCodeModel;

namespace InvAddInWiz7
{
	public class InvCommandController
	{
		// data members
		protected _DTE		devenv = null;
		/// <summary>
		/// One slot per active project, rebuilt on each Exec; a slot stays null for non-C++
		/// projects and for C++ projects that DispatchCpp rejects.
		/// </summary>
		protected Array		projectsCppCmds = null;

		protected InvCommandController()
		{
		}

		public InvCommandController(_DTE devenvObj)
		{
			devenv = devenvObj;
		}

		// implementation -------------------------------------------
		public bool Exec(object varIn, object varOut)
		{
			Array	activeProjects = (Array)devenv.ActiveSolutionProjects;
			projectsCppCmds = Array.CreateInstance(typeof(InvCommandsBase), activeProjects.Length);
			for (int ii = activeProjects.GetLowerBound(0);
					 ii <= activeProjects.GetUpperBound(0);
					 ii ++)
			{
				Project project = (Project)activeProjects.GetValue(ii);
				switch (project.Kind)
				{
					case "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}"	// project is C++
						: projectsCppCmds.SetValue(DispatchCpp(project), ii); break;
					case "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}"	// project is VB
						: break;
					case "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}"	// project is C#
						: break;
				}
			}

			// start dialog
			InvVC6CmdsDlg dlg = new InvVC6CmdsDlg(devenv, ref projectsCppCmds);
			// Nothing is written unless the dialog closes with OK, and null slots are skipped.
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				foreach (InvCommandsBase cmds in projectsCppCmds)
				{
					if (cmds != null)
						cmds.WriteCommands();
				}
				// The handler is searched only after all readers have written their commands.
				if (dlg.cmdDblClick != null)
					ShowCommandHandler(dlg.cmdDblClick);
			}
			// Returns true whether or not the dialog was accepted.
			return true;
		}

		/// <summary>
		/// Shows the command's handler C&lt;addin&gt;::&lt;name&gt;Cmd of &lt;addin&gt;.cpp in the
		/// IDE's editor, the caret on it.
		/// </summary>
		protected void ShowCommandHandler(InvVC6CmdDefinition cmd)
		{
			ProjectItem item = cmd.defsRef.project.ProjectItems.Item(cmd.defsRef.addinName + ".cpp");
			VCFileCodeModel cm7 = (VCFileCodeModel)item.FileCodeModel;
			EditPoint ep = cm7.StartPoint.CreateEditPoint();
			EditPoint endPoint = cm7.EndPoint.CreateEditPoint();
			TextRanges tr = null;
			// Case-sensitive search over the whole file: for example, add-in Foo and command Draw
			// give CFoo::DrawCmd. If the search finds nothing, no document is opened.
			if (ep.FindPattern("C" + cmd.defsRef.addinName + "::" + cmd.name + "Cmd", (int)vsFindOptions.vsFindOptionsMatchCase, ref endPoint, ref tr))
			{
				item.Open(Constants.vsViewKindCode).Activate();
				((TextSelection)devenv.ActiveDocument.Selection).MoveToAbsoluteOffset(ep.AbsoluteCharOffset, false);
			}
		}

		protected object DispatchCpp(Project project)
		{
			foreach (CodeElement ce in project.CodeModel.CodeElements)
			{
				if (ce.Kind == vsCMElement.vsCMElementClass)
				{
					VCCodeClass		vcc = (VCCodeClass)ce;
					foreach (CodeElement b in vcc.Bases)
					{
						// Only the base's name is compared, and the first such class ends the
						// scan. The VC7 reader is returned even when ReadCommands finds no
						// commands.
						if (b.Name == "CApplicationAddInServerImpl")
						{
							InvVC7Cmds	invVC7Cmds = new InvVC7Cmds(devenv, project);
							invVC7Cmds.ReadCommands();
							return invVC7Cmds;
						}
					}
				}
			}
				// assume VC6 add-in
			ProjectItem item = project.ProjectItems.Item(project.Name + ".cpp");
			// A project without its main file is no add-in.
			if (item == null)
				return null;
			VCFileCodeModel cm7 = (VCFileCodeModel)item.FileCodeModel;
			EditPoint ep = cm7.StartPoint.CreateEditPoint(); 
			EditPoint endPoint = cm7.EndPoint.CreateEditPoint();
			// use VC6 methods to handle the file
			string	addInServerName = InvVC6Cmds.GetVC6AddInServerName(project);
			TextRanges tr = null;
			// The marker is searched from the file's start point to its end point. Without the
			// marker the project is not treated as an add-in.
			if(ep.FindPattern("//{{AFX_INV_CMDS_MAP(C" + addInServerName + ")", (int)vsFindOptions.vsFindOptionsMatchCase, ref endPoint, ref tr))
			{
				InvVC6Cmds	invVC6Proj = new InvVC6Cmds(devenv, project);
				// A project whose server source or its sections are missing is no add-in either.
				if (invVC6Proj.ReadCommands())
					return invVC6Proj;
			}
			return null;
			}
		}
	}
