/*
 * Exercises the commands dialog that InvCmds opens on a fresh copy of the sample solution,
 * checking what it lists and what it writes back into the SampleAddIn .cpp and .h files. Each test
 * calls Run, which starts the IDE on that copy, runs the command and hands the forms that open, in
 * turn, to the listed steps keyed by form type name. Helpers reach the dialog's private fields
 * through Host.Field, and clicks that may close the dialog or open a modal box are posted with
 * BeginInvoke so the step returns first. Two tests skip the dialog and call the VC6 and VC7
 * readers directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevEnv;
using EnvDTE;
using Xunit;

namespace InvAddInWiz7.Tests
{
	/// <summary>
	/// The commands dialog, opened by InvCmds in the IDE stand-in on a copy of the sample solution.
	/// </summary>
	public class InvCmdsTests
	{
		/// <summary>
		/// Type names of the two forms the steps expect: the commands dialog and the message box.
		/// </summary>
		const string Dialog = "InvVC6CmdsDlg", Box = "MessageBoxForm";
		/// <summary>
		/// xUnit builds a new instance per test, so each test works on its own copy and never sees
		/// another test's writes.
		/// </summary>
		readonly string folder = Host.CopySample();
		/// <summary>
		/// Read afresh on each access, so a read after Run sees what the dialog wrote.
		/// </summary>
		string Cpp { get { return File.ReadAllText( Path.Combine( folder, "SampleAddIn", "SampleAddIn.cpp" ) ); } }
		string Header { get { return File.ReadAllText( Path.Combine( folder, "SampleAddIn", "SampleAddIn.h" ) ); } }

		/// <summary>
		/// Asserts the command was handled; each step is applied to the next form whose type name
		/// matches.
		/// </summary>
		Ide Run( params (string, Action<Form>)[] steps )
		{
			Ide ide = Host.Start( folder );
			Host.Drive( () => Assert.True( ide.Run( "InvAddInWiz7.Connect.InvCmds" ) ), steps );
			return ide;
		}

		static InvCmdsListCtrl List( Form dlg ) { return Host.Field<InvCmdsListCtrl>( dlg, "CommandList" ); }
		static void Menu( Form dlg, string item ) { Host.Field<MenuItem>( dlg, item ).PerformClick(); }
		/// <summary>
		/// Posted rather than clicked, so the step ends before the dialog closes or raises a box
		/// the next step must answer.
		/// </summary>
		static void Ok( Form dlg ) { dlg.BeginInvoke( (Action)Host.Field<Button>( dlg, "OkButtonCtrl" ).PerformClick ); }
		/// <summary>
		/// Row texts in list order, which the expectations below show is by name.
		/// </summary>
		static string[] Names( Form dlg ) { return List( dlg ).Items.Cast<ListViewItem>().Select( i => i.Text ).ToArray(); }

		static ListViewItem Select( Form dlg, string name )
		{
			InvCmdsListCtrl list = List( dlg );
			// Earlier selections are cleared so exactly one row is selected; Single throws if the
			// name is missing or repeated.
			list.SelectedItems.Clear();
			ListViewItem row = list.Items.Cast<ListViewItem>().Single( i => i.Text == name );
			row.Selected = true;
			return row;
		}

		// types into a cell's text editor; Enter is posted, as validation may show a box
		static void Edit( Form dlg, string name, string text, int column = 0 )
		{
			InvCmdsListCtrl list = List( dlg );
			list.EditSubLabel( Select( dlg, name ).Index, column );
			Control edit = list.Controls["edit"];
			Assert.True( edit.Visible );
			edit.Text = text;
			dlg.BeginInvoke( (Action)( () => Host.Key( edit, Keys.Enter ) ) );
		}

		[Fact]
		public void ListsEditsAndWritesBackTheCommands()
		{
			// a C++ project without its main file or its server source is passed over, and so is the VC7-style one
			Directory.CreateDirectory( Path.Combine( folder, "HeaderOnly" ) );
			// The projectList check below expects only SampleAddIn, so both of these folders must
			// be left out.
			File.WriteAllText( Path.Combine( folder, "HeaderOnly", "HeaderOnly.h" ), "class CHeaderOnly\n{\n} ;\n" );
			Directory.CreateDirectory( Path.Combine( folder, "NoServer" ) );
			File.WriteAllText( Path.Combine( folder, "NoServer", "NoServer.cpp" ), "// WIZARDS_ADDINNAME = Gone\n//{{AFX_INV_CMDS_MAP(CGone)\n" );
			Run( ( Dialog, dlg =>
			{
				// Before any edit the five sample commands are listed by name.
				Assert.Equal( new[] { "Chamfer", "DrawBox", "Extrude", "Fillet", "Measure" }, Names( dlg ) );
				Assert.Equal( new object[] { "SampleAddIn" }, Host.Field<ComboBox>( dlg, "projectList" ).Items.Cast<object>() );
				// New adds MyCommand1, which the next line renames; the typed " Spin It " is
				// written to the code as Spin_It, while the display name stays "My Command1".
				Menu( dlg, "mnuItemNew" );
				Edit( dlg, "MyCommand1", " Spin It " );
			} ),
			( Dialog, dlg => Edit( dlg, "Measure", "Measures", 3 ) ),  // a changed command deleted
			( Dialog, dlg =>
			{
				Select( dlg, "Measure" );
				Menu( dlg, "mnuItemDel" );
				// Ok writes the changes; the message box it raises is closed by the last step.
				Ok( dlg );
			} ),
			( Box, box => box.Close() ) );  // the deleted command's handler is left in the code

			string cpp = Cpp;
			// The new command is appended last in each of the three marked blocks, with id 5.
			Assert.Contains( "\tINV_COMMAND(5, false, Spin_ItCmd)\n\t//}}AFX_INV_CMDS_MAP", cpp );
			Assert.Contains( "\tCREATE_INV6_COMMAND(SampleAddIn, Spin_It, 5, L\"My Command1\", true, L\"\", L\"\")\n\t//}}AFX_INV_INIT_CMDS", cpp );
			Assert.Contains( "\tDELETE_INV6_COMMAND(Spin_It)\n\t//}}AFX_INV_DEL_CMDS", cpp );
			Assert.Contains( "INV_COMMAND(2, false, ExtrudeCmd)", cpp );
			// Its handler is appended at the very end of the .cpp with an S_OK body.
			Assert.EndsWith( "\nHRESULT CSampleAddIn::Spin_ItCmd ()\n{\n\treturn (S_OK) ;\n}\n\n", cpp );
			Assert.Single( cpp.Split( new[] { "MeasureCmd" }, StringSplitOptions.None ).Skip( 1 ) );  // the handler only
			Assert.Contains( "\tCComPtr<ButtonDefinitionHandlerObject> m_Spin_ItCmd ;\n\tHRESULT Spin_ItCmd () ;\n\t//}}AFX_INV_CMDS_DECL", Header );
			// The header keeps no trace of the deleted command, neither member nor handler
			// declaration.
			Assert.DoesNotContain( "Measure", Header );
		}

		[Fact]
		public void ADeletedOldStyleCommandStaysDeletedAcrossAProjectSwitch()
		{
			// SecondAddIn is a renamed copy of the sample, giving the combo a second project to
			// switch to.
			string other = Path.Combine( folder, "SecondAddIn" );
			Directory.CreateDirectory( other );
			foreach( string ext in new[] { ".cpp", ".h" } )
				File.WriteAllText( Path.Combine( other, "SecondAddIn" + ext ), File.ReadAllText( Path.Combine( folder, "SampleAddIn", "SampleAddIn" + ext ) ).Replace( "SampleAddIn", "SecondAddIn" ) );
			Run( ( Dialog, dlg =>
			{
				Select( dlg, "Fillet" );
				Menu( dlg, "mnuItemDel" );
				ComboBox projects = Host.Field<ComboBox>( dlg, "projectList" );
				foreach( int project in new[] { 1, 0 } )  // SecondAddIn, then SampleAddIn again
				{
					projects.SelectedIndex = project;
					// Setting SelectedIndex in code doesn't raise SelectionChangeCommitted, so the
					// handler is called directly.
					Host.Call( dlg, "projectList_SelectionChangeCommitted", projects, EventArgs.Empty );
				}
				// After switching away and back, Fillet still shows the gray back colour of a
				// deleted row.
				Assert.Equal( System.Drawing.Color.FromArgb( 224, 224, 224 ), Select( dlg, "Fillet" ).BackColor );
				Ok( dlg );
			} ),
			( Box, box => box.Close() ) );  // the deleted command's handler is left in the code
			// Fillet is an INV8 command, so its deletion would add DELETE_INV8_COMMAND(Fillet);
			// the test requires that line to stay absent after the switch.
			Assert.DoesNotContain( "DELETE_INV8_COMMAND(Fillet)", Cpp );
		}

		[Fact]
		public void CancelWritesNothing()
		{
			// Snapshots taken before the dialog opens.
			string cpp = Cpp, header = Header;
			Run( ( Dialog, dlg =>
			{
				Menu( dlg, "mnuItemNew" );
				Select( dlg, "Measure" );
				Menu( dlg, "mnuItemDel" );
				// Cancel after both a new and a deleted command must leave both files exactly as
				// they were.
				dlg.BeginInvoke( (Action)Host.Field<Button>( dlg, "CancelButtonCtrl" ).PerformClick );
			} ) );
			Assert.Equal( cpp, Cpp );
			Assert.Equal( header, Header );
		}

		[Fact]
		public void DoubleClickShowsTheHandler()
		{
			Ide ide = Run( ( Dialog, dlg =>
			{
				Select( dlg, "Extrude" );
				// Posted, so the step returns before the double-click handler runs.
				dlg.BeginInvoke( (Action)( () => Host.Call( List( dlg ), "OnDoubleClick", EventArgs.Empty ) ) );
			} ) );
			// IndexOf is 0-based and editor lines start at 1, hence the +1; a missing line would
			// give 0.
			int line = Array.IndexOf( Cpp.Split( '\n' ), "HRESULT CSampleAddIn::ExtrudeCmd ()" ) + 1;
			Assert.Equal( "SampleAddIn.cpp", ide.ActiveDocument.ProjectItem.Name );
			Assert.Equal( line, ide.ActiveDocument.Selection.Line );
		}

		[Fact]
		public void NewAndDuplicateTakeTheNextFreeNameAndCanBeRenamed()
		{
			Run( ( Dialog, dlg =>
			{
				Menu( dlg, "mnuItemNew" );
				Menu( dlg, "mnuItemNew" );
				Select( dlg, "DrawBox" );
				Menu( dlg, "mnuItemDuplicate" );
				Select( dlg, "DrawBox" );
				Menu( dlg, "mnuItemDuplicate" );
				// Two News give MyCommand1 and MyCommand2; duplicating DrawBox twice gives
				// DrawBox0, then DrawBox1, each taking the first free suffix.
				Assert.Equal( new[] { "Chamfer", "DrawBox", "DrawBox0", "DrawBox1", "Extrude", "Fillet", "Measure", "MyCommand1", "MyCommand2" }, Names( dlg ) );
				Assert.Equal( "My Command2", Select( dlg, "MyCommand2" ).SubItems[1].Text );
				// Renaming DrawBox1 to Box must make its handler BoxCmd, while DrawBox0 keeps
				// DrawBox0Cmd.
				Edit( dlg, "DrawBox1", "Box" );
			} ),
			( Dialog, Ok ) );
			// DrawBox0 takes id 8 and copies DrawBox's display text, tooltip and description.
			Assert.Contains( "CREATE_INV6_COMMAND(SampleAddIn, DrawBox0, 8, L\"DrawBox\", true, L\"Draw a box\", L\"Draws a box on the sketch\")", Cpp );
			Assert.Contains( "HRESULT CSampleAddIn::DrawBox0Cmd ()", Cpp );
			Assert.Contains( "HRESULT CSampleAddIn::BoxCmd ()", Cpp );
		}

		[Fact]
		public void ConvertAloneIsWritten()
		{
			Run( ( Dialog, dlg =>
			{
				Select( dlg, "Measure" );
				// Posted because Convert raises a yes/no box, which the next step answers Yes.
				dlg.BeginInvoke( (Action)( () => Menu( dlg, "mnuItemConvert" ) ) );
			} ),
			( Box, box => box.DialogResult = DialogResult.Yes ),
			( Dialog, dlg =>
			{
				// After conversion the Measure row shows a white back colour.
				Assert.Equal( System.Drawing.Color.White, Select( dlg, "Measure" ).BackColor );
				Ok( dlg );
			} ) );
			// With no other edit, Ok still writes the converted command as INV6 create and delete
			// lines.
			Assert.Contains( "\tCREATE_INV6_COMMAND(SampleAddIn, Measure, 2, L\"Measure\", true, L\"\", L\"\")\n", Cpp );
			Assert.Contains( "\tDELETE_INV6_COMMAND(Measure)\n", Cpp );
		}

		[Fact]
		public void ValidateCmdNameRefusesOtherCharacters()
		{
			Run( ( Dialog, dlg =>
			{
				Menu( dlg, "mnuItemNew" );
				// A hyphen is refused, so a box appears and MyCommand1 keeps its name.
				Edit( dlg, "MyCommand1", "bad-name" );
			} ),
			( Box, box => box.Close() ),
			( Dialog, dlg =>
			{
				Assert.Contains( "MyCommand1", Names( dlg ) );
				// an existing command is not renamed, nor an old-style one's display name edited
				dlg.BeginInvoke( (Action)( () => List( dlg ).EditSubLabel( Select( dlg, "Fillet" ).Index, 0 ) ) );
			} ),
			( Box, box => box.Close() ),
			( Dialog, dlg => dlg.BeginInvoke( (Action)( () => List( dlg ).EditSubLabel( Select( dlg, "Fillet" ).Index, 1 ) ) ) ),
			( Box, box => box.Close() ),
			( Dialog, dlg =>
			{
				// After the three refusals no editor is left open.
				Assert.False( List( dlg ).Controls["edit"].Visible );
				dlg.Close();
			} ) );
		}

		[Fact]
		public void ReadsTheFiveMacroFormsAndWritesThemBack()
		{
			Ide ide = Host.Start( folder );
			// Stand.Wrap gives the IDE objects as the EnvDTE interfaces the reader takes;
			// Projects[0] is the sample project.
			InvVC6Cmds cmds = new InvVC6Cmds( (_DTE)Stand.Wrap( ide ), (EnvDTE.Project)Stand.Wrap( ide.Projects[0] ) );
			Assert.True( cmds.ReadCommands() );
			var read = cmds.projectDefs.addinCommands.Cast<InvVC6CmdDefinition>().ToArray();
			// The five defType values line up, in order, with the five create macros the same
			// entries write below.
			Assert.Equal( new[] { 9, 5, 8, 10, 13 }, read.Select( c => c.defType ) );
			Assert.Equal( new[] { "DrawBox|DrawBox|True|True|True|Draw a box|Draws a box on the sketch|m_DrawBoxCmd",
				"Measure|Measure|False|True|True|||m_MeasureCmd",
				"Extrude|Extrude Profile|True|True|True|Extrude|Extrudes the selected profile|",
				"Fillet|Fillet Edges|True|True|True|Fillet|Fillets the selected edges|",
				"Chamfer|Chamfer Edges|True|True|False|Chamfer|Chamfers the selected edges|" },
				read.Select( c => string.Join( "|", c.name, c.displayName, c.bInTools, c.bVisible, c.bEnabled, c.tooltipSt, c.desc, c.varObj ) ) );
			// Chamfer carries the extra icon, help, pre-display, internal name and client id
			// arguments that its INV9 macro writes.
			Assert.Equal( "IDB_CHAMFER|HelpChamfer|PreChamfer|9|Version9", string.Join( "|", read[4].hIcon, read[4].cmdType, read[4].cmdDisplayType, read[4].internalName, read[4].clientID ) );

			// The argument becomes the id in the emitted line; the two oldest forms name the m_
			// member, the newer ones the project and command.
			Assert.Equal( "\tCREATE_INV_COMMAND(L\"DrawBox\", 1, true, m_DrawBoxCmd, true, true, L\"Draw a box\", L\"Draws a box on the sketch\")\n", read[0].ImplementCommandInit( 1 ) );
			Assert.Equal( "\tCREATE_INV_COMMAND_SHORT(L\"Measure\", 2, false, m_MeasureCmd)\n", read[1].ImplementCommandInit( 2 ) );
			Assert.Equal( "\tCREATE_INV6_COMMAND(SampleAddIn, Extrude, 3, L\"Extrude Profile\", true, L\"Extrude\", L\"Extrudes the selected profile\")\n", read[2].ImplementCommandInit( 3 ) );
			Assert.Equal( "\tCREATE_INV8_COMMAND(SampleAddIn, Fillet, 4, L\"Fillet Edges\", true, L\"Fillet\", L\"Fillets the selected edges\", IDB_FILLET, HelpFillet)\n", read[3].ImplementCommandInit( 4 ) );
			Assert.Equal( "\tCREATE_INV9_COMMAND(SampleAddIn, Chamfer, 5, L\"Chamfer Edges\", false, L\"Chamfer\", L\"Chamfers the selected edges\", IDB_CHAMFER, HelpChamfer, PreChamfer, L\"9\", Version9)\n", read[4].ImplementCommandInit( 5 ) );
			// Old forms delete by member variable, the newer ones by command name.
			Assert.Equal( new[] { "\tDELETE_INV_COMMAND(m_DrawBoxCmd)\n", "\tDELETE_INV_COMMAND(m_MeasureCmd)\n", "\tDELETE_INV6_COMMAND(Extrude)\n",
				"\tDELETE_INV8_COMMAND(Fillet)\n", "\tDELETE_INV9_COMMAND(Chamfer)\n" }, read.Select( c => c.ImplementCommandDel() ) );
		}

		[Fact]
		public void VC7ReaderCollectsToolbarAndCommandLines()
		{
			Ide ide = Host.Start( folder );
			// Projects[1] is the VC7-style project; the reader keeps its raw macro lines split
			// into toolbar and command lists, compared here by their text up to the first comma.
			InvVC7Cmds cmds = new InvVC7Cmds( (_DTE)Stand.Wrap( ide ), (EnvDTE.Project)Stand.Wrap( ide.Projects[1] ) );
			Assert.True( cmds.ReadCommands() );
			Assert.Equal( new[] { "INVENTOR_TOOLBAR_ENTRY_AUTO(SampleToolbar", "INVENTOR_TOOLBAR(PartToolbar" },
				cmds.tbText.Select( t => t.Trim().Split( ',' )[0] ) );
			Assert.Equal( new[] { "INVENTOR_COMMAND(DrawCircle", "INVENTOR_COMMAND_NOICONS(Inspect", "INVENTOR_COMMAND_ENTRY_AUTO(Export" },
				cmds.cmdText.Select( t => t.Trim().Split( ',' )[0] ) );
		}
	}
}
