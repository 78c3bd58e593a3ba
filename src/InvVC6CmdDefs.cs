using System ;
using System.Collections ;
using EnvDTE ;
using Microsoft.VisualStudio.VCCodeModel ;

namespace InvAddInWiz7
{
	/// <summary>
	/// Reads and rewrites the command macros inside the //{{marker(Cclass) ... //}}marker sections
	/// of an add-in's source and header.
	/// </summary>
	public class InvVC6CmdDefs
	{
		/// <summary>
		/// Each *_subitems value is the range count FindPattern returns for that macro: one for the
		/// whole match plus one per {} tagged group. ParseCommandMacros tells the macro forms apart
		/// by these counts, so they must all stay distinct.
		/// </summary>
		public const int CREATE_INV_COMMAND_subitems = 9 ;
		// regular expression for the CREATE_INV_COMMAND macro
		// CREATE_INV_COMMAND (L"Toto_Command", 1, false, gCADApp.Toto_Command, false, false, L"ALIAS", L"Flags_Name")
		// ^[\t ]*CREATE_INV_COMMAND\s*\([\t ]*Lqte_normal\s*,[\t ]*num_normal\s*,[\t ]*bool\s*,[\t ]*expr\s*,[\t ]*bool\s*,[\t ]*bool\s*,[\t ]*Lqte_enableExpr\s*,[\t ]*Lqte_visibleExpr\s*\)\s*$
		private const string CREATE_INV_COMMAND_exp = 
			@"^[\t ]*CREATE_INV_COMMAND\s*\([\t ]*L""{[a-zA-Z_]+[a-zA-Z0-9_]*}""\s*,[\t ]*{[0-9]+}\s*,[\t ]*{(true|false)}\s*,[\t ]*{[a-zA-Z_]+[a-zA-Z0-9_]*}\s*,[\t ]*{(true|false)}\s*,[\t ]*{(true|false)}\s*,[\t ]*L""{.*}""\s*,[\t ]*L""{.*}""\s*\)\s*$";
		
		public const int CREATE_INV_COMMAND_SHORT_subitems = 5 ;
		// regular expression for the CREATE_INV_COMMAND_SHORT macro
		// CREATE_INV_COMMAND_SHORT (L"Toto_Command", 1, false, gCADApp.Toto_Command)
		// ^[\t ]*CREATE_INV_COMMAND_SHORT\s*\([\t ]*Lqte_normal\s*,[\t ]*num_normal\s*,[\t ]*bool\s*,[\t ]*expr\s*\)\s*$
		private const string CREATE_INV_COMMAND_SHORT_exp = 
			@"^[\t ]*CREATE_INV_COMMAND_SHORT\s*\([\t ]*L""{[a-zA-Z_]+[a-zA-Z0-9_]*}""\s*,[\t ]*{[0-9]+}\s*,[\t ]*{(true|false)}\s*,[\t ]*{[a-zA-Z_]+[a-zA-Z0-9_]*}\s*\)\s*$";
		
		public const int CREATE_INV6_COMMAND_subitems = 8 ;
		// regular expression for the CREATE_INV6_COMMAND macro
		// CREATE_INV6_COMMAND ( gCADApp.Toto, Toto, 1, L"Toto_Command", false, L"ALIAS", L"Flags_Name")
		// ^[\t ]*CREATE_INV6_COMMAND\s*\([\t ]*\s*{type}\s*,[\t ]*\s*{obj_inst}\s*,[\t ]*\s*{num}\s*,[\t ]*Lqte_req_Cmd\s*,[\t ]*\s*{bool}\s*,[\t ]*Lqte_Expl_Str\s*,[\t ]*Lqte_Defn\s*\)\s*$
		private const string CREATE_INV6_COMMAND_exp = 
			@"^[\t ]*CREATE_INV6_COMMAND\s*\([\t ]*{[a-zA-Z_]+[a-zA-Z0-9_]*}\s*,[\t ]*{[a-zA-Z_]+[a-zA-Z0-9_]*}\s*,[\t ]*{[0-9]+}\s*,[\t ]*L""{.*}""\s*,[\t ]*{(true|false)}\s*,[\t ]*L""{.*}""\s*,[\t ]*L""{.*}""\s*\)\s*$";
		
		public const int CREATE_INV8_COMMAND_subitems = 10 ;
		// regular expression for the CREATE_INV8_COMMAND macro
		// CREATE_INV8_COMMAND (gCADApp.Toto, Toto, 1, L"Toto_Command", false, L"ALIAS", L"Flags_Name", Command_Icon, HelpID)
		// ^[\t ]*CREATE_INV8_COMMAND\s*\([\t ]*{type}\s*,[\t ]*{obj_inst}\s*,[\t ]*{num}\s*,[\t ]*Lqte_req_Cmd\s*,[\t ]*{bool}\s*,[\t ]*Lqte_Expl_Str\s*,[\t ]*Lqte_Defn\s*,[\t ]*{res_id}\s*,[\t ]*{help_id}\s*\)\s*$
		private const string CREATE_INV8_COMMAND_exp = 
			@"^[\t ]*CREATE_INV8_COMMAND\s*\([\t ]*{[a-zA-Z_]+[a-zA-Z0-9_]*}\s*,[\t ]*{[a-zA-Z_]+[a-zA-Z0-9_]*}\s*,[\t ]*{[0-9]+}\s*,[\t ]*L""{.*}""\s*,[\t ]*{(true|false)}\s*,[\t ]*L""{.*}""\s*,[\t ]*L""{.*}""\s*,[\t ]*{[a-zA-Z0-9_-]+[a-zA-Z0-9_]*}\s*,[\t ]*{[a-zA-Z_]+[a-zA-Z0-9_]*}\s*\)\s*$";
		
		public const int CREATE_INV9_COMMAND_subitems = 13 ;
		// regular expression for the CREATE_INV9_COMMAND macro
		// CREATE_INV9_COMMAND (gCADApp.Toto, Toto, 1, L"Toto_Command", false, L"ALIAS", L"Flags_Name", Command_Icon, HelpID, PreTranslateProc, CommandVersion, _T("Tooltip Text"))
		// ^[\t ]*CREATE_INV9_COMMAND\s*\([\t ]*{type}\s*,[\t ]*{obj_inst}\s*,[\t ]*{num}\s*,[\t ]*Lqte_req_Cmd\s*,[\t ]*{bool}\s*,[\t ]*Lqte_Expl_Str\s*,[\t ]*Lqte_Defn\s*,[\t ]*{res_id}\s*,[\t ]*{help_id}\s*,[\t ]*{proc_name}\s*,[\t ]*{version_name}\s*,[\t ]*TooltipText\s*\)\s*$
		private const string CREATE_INV9_COMMAND_exp = 
			@"^[\t ]*CREATE_INV9_COMMAND\s*\([\t ]*{[a-zA-Z_]+[a-zA-Z0-9_]*}\s*,[\t ]*{[a-zA-Z_]+[a-zA-Z0-9_]*}\s*,[\t ]*{[0-9]+}\s*,[\t ]*L""{.*}""\s*,[\t ]*{(true|false)}\s*,[\t ]*L""{.*}""\s*,[\t ]*L""{.*}""\s*,[\t ]*{[a-zA-Z0-9_-]+[a-zA-Z0-9_]*}\s*,[\t ]*{[a-zA-Z_]+[a-zA-Z0-9_]*}\s*,[\t ]*{[a-zA-Z_]+[a-zA-Z0-9_]*}\s*,[\t ]*L""{.*}""\s*,[\t ]*{[a-zA-Z_]+[a-zA-Z0-9_]*}\s*\)\s*$";
		
		public string			projectName ;
		public string			addinName ;
		public Project			project ;
		public ArrayList	addinCommands ;
		
		public InvVC6CmdDefs()
		{
			this.addinCommands = new ArrayList () ;
		}
		
		/// <summary>
		/// Fails when either the command map or the init section is missing; commands are only read
		/// from the init section.
		/// </summary>
		public bool LoadDefinitions (ProjectItem defFile)
		{
			VCFileCodeModel model = (VCFileCodeModel) defFile.FileCodeModel ;

			// search for the AFX_INV_CMDS_MAP macro 
			EditPoint cmdMapStart = null, cmdMapEnd = null ;
			if (!this.FindSection (model, "AFX_INV_CMDS_MAP", "C" + this.addinName, 
				ref cmdMapStart, ref cmdMapEnd)) {
				return false ;
			}

			// search for the AFX_INV_INIT_CMDS macro 
			EditPoint cmdInitStart = null, cmdInitEnd = null ;
			if (!this.FindSection (model, "AFX_INV_INIT_CMDS", "C" + this.addinName,
				ref cmdInitStart, ref cmdInitEnd)) {
				return false ;
			}
			// Each macro form is scanned in its own pass, so addinCommands is grouped by form, not
			// kept in source order, and ImplementDefinitions regenerates them in that grouped
			// order with IDs renumbered from 1.
			this.ParseCommandMacros (cmdInitStart, cmdInitEnd, 
				InvVC6CmdDefs.CREATE_INV_COMMAND_exp) ;
			
			this.ParseCommandMacros (cmdInitStart, cmdInitEnd, 
				InvVC6CmdDefs.CREATE_INV_COMMAND_SHORT_exp) ;
			
			this.ParseCommandMacros (cmdInitStart, cmdInitEnd, 
				InvVC6CmdDefs.CREATE_INV6_COMMAND_exp) ;
			
			this.ParseCommandMacros (cmdInitStart, cmdInitEnd, 
				InvVC6CmdDefs.CREATE_INV8_COMMAND_exp) ;
			
			this.ParseCommandMacros (cmdInitStart, cmdInitEnd, 
				InvVC6CmdDefs.CREATE_INV9_COMMAND_exp) ;

			return true ;
		}

		/// <summary>
		/// On success p0 sits at the start of the opening tag and p1 just past the closing tag, so
		/// replacing p0..p1 rewrites the whole section, tags included; on failure both are null.
		/// </summary>
		protected bool FindSection (VCFileCodeModel fileCode, string marker,
			string className, ref EditPoint p0, ref EditPoint p1)
		{
			// get the start and end of the file
			p0 = fileCode.StartPoint.CreateEditPoint () ;
			p1 = fileCode.EndPoint.CreateEditPoint () ;
			TextRanges found = null ;

			// search for the AFX_INV_CMDS_MAP(addin_class) macro 
			if (!p0.FindPattern (
				@"//{{" + marker + @"(" + className + @")", 
				(int) (vsFindOptions.vsFindOptionsMatchCase), 
				ref p1, ref found)) {
				p0 = null ;
				p1 = null ;
				return false ;
			}
			
			// search for the AFX_INV_CMDS_MAP(addin_class) macro closing tag
			EditPoint endTag = p0.CreateEditPoint () ;
			// The closing search starts from the opening tag, so the first //}}marker after it is
			// used even if it belongs to another class.
			if (!endTag.FindPattern (@"//}}" + marker,
				(int) (vsFindOptions.vsFindOptionsMatchCase),
				ref p1, ref found)) {
				p0 = null ;
				p1 = null ;
				return false ;
			}
			
			return true ;
		}

		protected void ParseCommandMacros (EditPoint p0, EditPoint p1, string regExpr)
		{
			// get the start and end of the file
			EditPoint sp = p0.CreateEditPoint () ;
			// ep only receives the end of each match; the next search restarts there so a match is
			// never found twice.
			EditPoint ep = p0.CreateEditPoint () ;
			
			while (true) {
				TextRanges	found = null ;

				// search for <command>?
				if (!sp.FindPattern (regExpr, 
					(int) (vsFindOptions.vsFindOptionsRegularExpression), 
					ref ep, ref found)) {
					// no more commands macros
					break ;
				}

				// if it is outsite of given limits, throw this command
				if (sp.AbsoluteCharOffset > p1.AbsoluteCharOffset)
					break ;

				// store the command					
				InvVC6CmdDefinition _cmd = new InvVC6CmdDefinition (this) ;
				// Added before parsing, so a count that fits no case still leaves an empty
				// definition in the list.
				this.addinCommands.Add (_cmd) ;

				switch (found.Count)
				{
					case CREATE_INV_COMMAND_SHORT_subitems:
						_cmd.ParseCreateInvCommandShort (found) ;
						break ;
					case CREATE_INV_COMMAND_subitems:
						_cmd.ParseCreateInvCommand (found) ;
						break ;
					case CREATE_INV6_COMMAND_subitems:
						_cmd.ParseCreateInv6Command (found) ;
						break ;
					case CREATE_INV8_COMMAND_subitems:
						_cmd.ParseCreateInv8Command (found) ;
						break ;
					case CREATE_INV9_COMMAND_subitems:
						_cmd.ParseCreateInv9Command (found) ;
						break ;
				}
				sp.MoveToAbsoluteOffset (ep.AbsoluteCharOffset) ;
			}
		}

		public InvVC6CmdDefinition FindCommand (string name)
		{
			IEnumerator	commands = this.addinCommands.GetEnumerator () ;
			while (commands.MoveNext ()) {
				InvVC6CmdDefinition _cmd = (InvVC6CmdDefinition) commands.Current ;
				if (_cmd.name == name)
					return _cmd ;
			}
			return null ;
		}
		
		public bool IsDirty ()
		{
			IEnumerator	commands = this.addinCommands.GetEnumerator () ;
			while (commands.MoveNext ()) {
				InvVC6CmdDefinition _cmd = (InvVC6CmdDefinition) commands.Current ;
				if (_cmd.IsDirty ())
					return true ;
			}
			return false ;
		}

		public void ImplementDefinitions (ProjectItem file, string addinName)
		{
			// Collects the names of deleted commands whose handler methods are left in the source,
			// shown to the user at the end.
			string log = "" ;
			
			string cmdMapDecl = "//{{AFX_INV_CMDS_DECL(C" + addinName + ")\n" ;
			string cmdMap = "//{{AFX_INV_CMDS_MAP(C" + addinName + ")\n" ;
			string cmdInitDecl = "//{{AFX_INV_INIT_CMDS(C" + addinName + ")\n" ;
			string cmdDelDecl = "//{{AFX_INV_DEL_CMDS(C" + addinName + ")\n" ;
			string commandHandlersCode = "" ;

			IEnumerator	commands = this.addinCommands.GetEnumerator () ;
			// IDs are given only to commands kept, in list order, so deleting one shifts the IDs
			// of all later commands down by one.
			int			cmdID = 1 ;
			while (commands.MoveNext ()) {
				InvVC6CmdDefinition _cmd = (InvVC6CmdDefinition) commands.Current ;
				if ((_cmd.cmdState & InvVC6CmdDefinition.CommandState.Deleted) != InvVC6CmdDefinition.CommandState.Deleted) 
				{
					cmdMapDecl += _cmd.DeclareCommand () ;
					cmdMap += _cmd.ImplementCommandMap (cmdID) ;
					cmdInitDecl += _cmd.ImplementCommandInit (cmdID) ;
					cmdDelDecl += _cmd.ImplementCommandDel () ;
					// Only new commands get a stub handler returning S_OK; existing handlers are
					// never touched.
					if ((_cmd.cmdState & InvVC6CmdDefinition.CommandState.New) == InvVC6CmdDefinition.CommandState.New) 
					{
						commandHandlersCode += "\n//-------------------------------------------------------------------------\n" ;
						commandHandlersCode += "HRESULT C" + addinName + "::" + _cmd.name + "Cmd ()\n{\n\treturn (S_OK) ;\n}\n\n" ;
					}

					cmdID ++ ;
				}
				else 
				{
					log += "Command method '" + _cmd.name + "Cmd' has been left in your code\n" ;
				}
			}
			
			// generate the macros code
			cmdMapDecl += "\t//}}AFX_INV_CMDS_DECL" ;
			cmdMap += "\t//}}AFX_INV_CMDS_MAP" ;
			cmdInitDecl += "\t//}}AFX_INV_INIT_CMDS" ;
			cmdDelDecl += "\t//}}AFX_INV_DEL_CMDS" ;

			// modify the header
			VCFileCodeModel fileCode		= (VCFileCodeModel) file.FileCodeModel ;
			VCCodeModel		codeModel		= (VCCodeModel) file.ContainingProject.CodeModel ;
			// The declarations go into the file holding class C<addinName>, looked up through the
			// code model, not into the file passed in.
			VCCodeClass		cCode			= (VCCodeClass) codeModel.Classes.Item ("C" + addinName) ;
			VCFileCodeModel	fileCodeHeader	= (VCFileCodeModel) cCode.ProjectItem.FileCodeModel ;
			EditPoint		p0 = null, p1 = null ;
			// A missing section stops the rewrite there, so sections already replaced stay changed
			// and no stubs are added.
			if (!this.FindSection (fileCodeHeader, "AFX_INV_CMDS_DECL",
				"C" + addinName, ref p0, ref p1)) 
			{
				return ;
			}
			p0.ReplaceText (p1, cmdMapDecl, (int) vsEPReplaceTextOptions.vsEPReplaceTextKeepMarkers) ;

			// modify the init file
			if (!this.FindSection (fileCode, "AFX_INV_CMDS_MAP",
				"C" + addinName, ref p0, ref p1)) 
			{
				return ;
			}
			p0.ReplaceText (p1, cmdMap, (int) vsEPReplaceTextOptions.vsEPReplaceTextKeepMarkers) ;
			if (!this.FindSection (fileCode, "AFX_INV_INIT_CMDS",
				"C" + addinName, ref p0, ref p1)) 
			{
				return ;
			}
			p0.ReplaceText (p1, cmdInitDecl, (int) vsEPReplaceTextOptions.vsEPReplaceTextKeepMarkers) ;
			if (!this.FindSection (fileCode, "AFX_INV_DEL_CMDS",
				"C" + addinName, ref p0, ref p1)) 
			{
				return ;
			}
			p0.ReplaceText (p1, cmdDelDecl, (int) vsEPReplaceTextOptions.vsEPReplaceTextKeepMarkers) ;

			// add the command handlers if any
			p0 = fileCode.EndPoint.CreateEditPoint () ;
			p0.Insert (commandHandlersCode) ;

			// display log if needed
			if (log != "")
				System.Windows.Forms.MessageBox.Show (log, "") ;
		}
	}
}
