/*
 * Reads an add-in's command setup by collecting whole lines in the project that invoke the
 * Inventor toolbar or command macros; WriteCommands changes nothing and reports success.
 */
using Microsoft.VisualStudio.VCCodeModel;
using EnvDTE;
namespace InvAddInWiz7
{
	public class InvVC7Cmds : InvCommandsBase
	{
		// public fields
		public string[] tbText = null;
		public string[] cmdText = null;

		protected InvVC7Cmds()
		{
		}

		public InvVC7Cmds(_DTE devenvObj, Project project) : 
			base(devenvObj, project)
		{
		}

		// implementation -------------------------------------------
		public override bool ReadCommands()
		{
			// Each pattern matches a full line holding one macro call whose arguments contain only
			// letters, digits, underscores, whitespace, quotes, commas and pipes.
			tbText = FindAllInProject("^\\s*INVENTOR_TOOLBAR_ENTRY_AUTO\\s*\\([a-zA-Z0-9_ \\f\\n\\r\\t\\v\",|]*\\)\\s*$");
			string[] tbText1 = FindAllInProject("^\\s*INVENTOR_TOOLBAR\\s*\\([a-zA-Z0-9_ \\f\\n\\r\\t\\v\",|]*\\)\\s*$");
			tbText = Utils.ConcatStringArrays(tbText, tbText1);

			cmdText = FindAllInProject("^\\s*INVENTOR_COMMAND\\s*\\([a-zA-Z0-9_ \\f\\n\\r\\t\\v\",|]*\\)\\s*$");
			tbText1 = FindAllInProject("^\\s*INVENTOR_COMMAND_NOICONS\\s*\\([a-zA-Z0-9_ \\f\\n\\r\\t\\v\",|]*\\)\\s*$");
			cmdText = Utils.ConcatStringArrays(cmdText, tbText1);
			tbText1 = FindAllInProject("^\\s*INVENTOR_COMMAND_ENTRY_AUTO\\s*\\([a-zA-Z0-9_ \\f\\n\\r\\t\\v\",|]*\\)\\s*$");
			cmdText = Utils.ConcatStringArrays(cmdText, tbText1);

			// Toolbar lines alone do not count: success needs at least one command line.
			return cmdText.Length > 0;
		}

		public override bool WriteCommands()
		{
			return true;
		}
	}
}
