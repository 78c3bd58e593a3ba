// The IDE stand-in. The add-in is hosted by the Visual Studio IDE, which does not run here; this
// small Windows Forms program does the IDE's part and no more. Started like the IDE, with a
// solution folder and optional "/command NAME" arguments, it opens the folder as the active
// solution, creates the add-in from its ProgId, connects it for UI setup, and shows the command
// bars the add-in created, a button per control. A button, like /command at start, asks the
// add-in's QueryStatus and, when the command is enabled, runs its Exec.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EnvDTE;
using Extensibility;
using Microsoft.VisualStudio.CommandBars;

namespace DevEnv
{
	/// <summary>
	/// The application object, _DTE, that the add-in is connected to.
	/// </summary>
	public class Ide
	{
		public const string ProgId = "InvAddInWiz7.Connect";
		public readonly List<Project> Projects = new List<Project>();
		public object AddIn { get; private set; }

		public Ide( string solutionFolder )
		{
			Commands = new CommandSet( this );
			CommandBars = new Parts();
			CommandBars.All.Add( new Bar { Name = "Tools" } );
			MainWindow = new Window( this, null );
			string[] folders = Project.HasSources( solutionFolder ) ? new[] { solutionFolder }
				: Directory.GetDirectories( solutionFolder ).Where( Project.HasSources ).OrderBy( f => f ).ToArray();
			foreach( string folder in folders )
				Projects.Add( new Project( this, folder ) );
		}

		public CommandSet Commands { get; private set; }
		public Parts CommandBars { get; private set; }
		public Window MainWindow { get; private set; }
		public Document ActiveDocument { get; set; }

		public object ActiveSolutionProjects
		{
			get { return Projects.ConvertAll( Stand.Wrap ).ToArray(); }
		}

		public void ExecuteCommand( string commandName, string commandArgs )
		{
			Console.WriteLine( "ExecuteCommand: " + commandName + " " + commandArgs );
		}

		/// <summary>
		/// Creates the add-in, the type named by its ProgId in InvAddInWiz7.dll beside this program,
		/// and connects it for UI setup.
		/// </summary>
		public void Connect()
		{
			string dll = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "InvAddInWiz7.dll" );
			AddIn = Activator.CreateInstance( Assembly.LoadFrom( dll ).GetType( ProgId ) );
			Array custom = new object[0];
			( (IDTExtensibility2)AddIn ).OnConnection( Stand.Wrap( this ), ext_ConnectMode.ext_cm_UISetup,
				Stand.Wrap( new AddInInfo { ProgID = ProgId, SatelliteDllPath = dll } ), ref custom );
		}

		/// <summary>
		/// Runs the command as a click does: Exec when QueryStatus enables it. Tells whether the
		/// add-in handled it.
		/// </summary>
		public bool Run( string commandName )
		{
			IDTCommandTarget target = (IDTCommandTarget)AddIn;
			vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
			object text = null, varIn = null, varOut = null;
			target.QueryStatus( commandName, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text );
			bool handled = false;
			if( ( status & vsCommandStatus.vsCommandStatusEnabled ) != 0 )
				target.Exec( commandName, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled );
			else
				Console.WriteLine( commandName + " is not enabled" );
			return handled;
		}

		[STAThread]
		public static void Main( string[] args )
		{
			List<string> commands = new List<string>();
			string folder = ".";
			for( int i = 0; i < args.Length; i++ )
			{
				if( args[i] == "/command" && i + 1 < args.Length )
					commands.Add( args[++i] );
				else
					folder = args[i];
			}
			Ide ide = new Ide( Path.GetFullPath( folder ) );
			ide.Connect();
			Form main = ide.MainForm();
			main.Shown += delegate { commands.ForEach( c => ide.Run( c ) ); };
			Application.Run( main );
		}

		/// <summary>
		/// The IDE's main window: a row of buttons for each command bar that holds controls.
		/// </summary>
		public Form MainForm()
		{
			Form form = new Form();
			form.Text = "IDE stand-in: " + string.Join( ", ", Projects.Select( p => p.Name ) );
			form.ClientSize = new System.Drawing.Size( 820, 100 );
			FlowLayoutPanel panel = new FlowLayoutPanel();
			panel.Dock = DockStyle.Fill;
			foreach( Bar bar in CommandBars.All.Where( b => ( (Bar)b ).Controls.Count > 0 ) )
			{
				Label label = new Label();
				label.Text = bar.Name + ":";
				label.AutoSize = true;
				panel.Controls.Add( label );
				foreach( BarButton control in bar.Controls.All )
				{
					Button button = new Button();
					button.Text = control.Command.ButtonText;
					button.AutoSize = true;
					string name = control.Command.Name;
					button.Click += delegate { Run( name ); };
					panel.Controls.Add( button );
				}
				panel.SetFlowBreak( panel.Controls[panel.Controls.Count - 1], true );
			}
			form.Controls.Add( panel );
			return form;
		}
	}

	public class AddInInfo
	{
		public string ProgID { get; set; }
		public string SatelliteDllPath { get; set; }
	}

	/// <summary>
	/// The Commands collection: named commands and command bars.
	/// </summary>
	public class CommandSet
	{
		private readonly Ide ide;
		public readonly Parts All = new Parts();

		public CommandSet( Ide ide )
		{
			this.ide = ide;
		}

		/// <summary>
		/// Adds the command ProgID.name; a second command of that name is refused, as by the IDE.
		/// </summary>
		public Command AddNamedCommand( AddInInfo addIn, string name, string buttonText, string tooltip,
			bool msoButton, int bitmap, ref object[] contextUIGuids, int disabledFlags )
		{
			string fullName = addIn.ProgID + "." + name;
			if( All.Item( fullName ) != null )
				throw new ArgumentException( "The command " + fullName + " exists already" );
			Command command = new Command { Name = fullName, ButtonText = buttonText, Tooltip = tooltip, Bitmap = bitmap };
			All.All.Add( command );
			return command;
		}

		public object AddCommandBar( string name, vsCommandBarType type, object parent, int position )
		{
			Bar bar = new Bar { Name = name, Type = type };
			ide.CommandBars.All.Add( bar );
			return bar;
		}

		public void RemoveCommandBar( Bar bar )
		{
			ide.CommandBars.All.Remove( bar );
		}
	}

	public class Command : Part
	{
		public string ButtonText { get; set; }
		public string Tooltip { get; set; }
		public int Bitmap { get; set; }

		/// <summary>
		/// Puts a control for the command at the 1-based position of the bar.
		/// </summary>
		public object AddControl( Bar owner, int position )
		{
			BarButton control = new BarButton { Name = ButtonText, Command = this };
			owner.Controls.All.Insert( Math.Min( position - 1, owner.Controls.Count ), control );
			return control;
		}
	}

	public class Bar : Part
	{
		public vsCommandBarType Type { get; set; }
		public MsoBarProtection Protection { get; set; }
		public Parts Controls { get; } = new Parts();
	}

	public class BarButton : Part
	{
		public Command Command { get; set; }
	}

	/// <summary>
	/// The main window, whose HWnd is zero as the IDE's window is no .NET control, or an editor
	/// window that shows a document.
	/// </summary>
	public class Window
	{
		private readonly Ide ide;
		private readonly Document document;

		public Window( Ide ide, Document document )
		{
			this.ide = ide;
			this.document = document;
		}

		public IntPtr HWnd { get { return IntPtr.Zero; } }

		public void Activate()
		{
			if( document != null )
				ide.ActiveDocument = document;
		}
	}

	public class Document
	{
		public Document( Item item )
		{
			ProjectItem = item;
			Selection = new Selection( item.FileCodeModel );
		}

		public Item ProjectItem { get; private set; }
		public Selection Selection { get; private set; }
	}

	/// <summary>
	/// An editor's TextSelection; moving the caret reports the file and line shown.
	/// </summary>
	public class Selection
	{
		private readonly FileCode file;

		public Selection( FileCode file )
		{
			this.file = file;
		}

		public int Line { get; private set; }

		public void MoveToAbsoluteOffset( int offset, bool extend )
		{
			Line = file.LineOf( offset );
			Console.WriteLine( "Editor shows " + file.Path + ", line " + Line );
		}
	}
}
