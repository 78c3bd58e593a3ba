// Part of the IDE stand-in: a folder opened as the active solution. Each folder holding .cpp or
// .h files (the given one, or each subfolder) is a C++ project named after it, whose items are
// its files and subfolders, and whose code model lists the classes its sources declare.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EnvDTE;

namespace DevEnv
{
	public class Part
	{
		public string Name { get; set; }
	}

	/// <summary>
	/// A collection of the IDE: enumerates its parts, and Item finds one by its 1-based position
	/// or by its name, giving null when there is none.
	/// </summary>
	public class Parts
	{
		public readonly List<Part> All = new List<Part>();

		public int Count { get { return All.Count; } }

		public IEnumerator GetEnumerator()
		{
			return All.ConvertAll( Stand.Wrap ).GetEnumerator();
		}

		public Part Item( object index )
		{
			if( index is int )
				return All[(int)index - 1];
			return All.Find( p => p.Name == (string)index );
		}

		public Part get_Item( object index )
		{
			return Item( index );
		}
	}

	public class Project : Part
	{
		public const string CppKind = "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}";
		public const string FileKind = "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}";
		public const string FolderKind = "{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}";
		private readonly Ide ide;

		public Project( Ide ide, string folder )
		{
			this.ide = ide;
			Name = System.IO.Path.GetFileName( folder );
			FullName = System.IO.Path.Combine( folder, Name + ".vcproj" );
			ProjectItems = ReadItems( folder );
			CodeModel = new CodeModel();
			foreach( Item item in Files( ProjectItems ) )
				CodeModel.Read( item );
		}

		public string Kind { get { return CppKind; } }
		public string FullName { get; private set; }
		public Parts ProjectItems { get; private set; }
		public CodeModel CodeModel { get; private set; }

		public static bool HasSources( string folder )
		{
			return Directory.GetFiles( folder, "*.cpp" ).Length + Directory.GetFiles( folder, "*.h" ).Length > 0;
		}

		private Parts ReadItems( string folder )
		{
			Parts items = new Parts();
			foreach( string file in Directory.GetFiles( folder ).OrderBy( f => f ) )
				items.All.Add( new Item( ide, this, file, FileKind, null ) );
			foreach( string sub in Directory.GetDirectories( folder ).OrderBy( f => f ) )
				items.All.Add( new Item( ide, this, sub, FolderKind, ReadItems( sub ) ) );
			return items;
		}

		private static IEnumerable<Item> Files( Parts items )
		{
			foreach( Item item in items.All )
			{
				if( item.FileCodeModel != null )
					yield return item;
				if( item.ProjectItems != null )
					foreach( Item inner in Files( item.ProjectItems ) )
						yield return inner;
			}
		}
	}

	/// <summary>
	/// A file or folder of a project; a .cpp or .h file has a code model over its text.
	/// </summary>
	public class Item : Part
	{
		private readonly Ide ide;

		public Item( Ide ide, Project project, string path, string kind, Parts items )
		{
			this.ide = ide;
			Name = System.IO.Path.GetFileName( path );
			ContainingProject = project;
			Kind = kind;
			ProjectItems = items;
			if( kind == Project.FileKind && Regex.IsMatch( path, @"\.(cpp|h)$" ) )
				FileCodeModel = new FileCode( path );
		}

		public Project ContainingProject { get; private set; }
		public string Kind { get; private set; }
		public Parts ProjectItems { get; private set; }
		public FileCode FileCodeModel { get; private set; }

		/// <summary>
		/// Opens the file in the editor.
		/// </summary>
		public Window Open( string viewKind )
		{
			return new Window( ide, new Document( this ) );
		}
	}

	/// <summary>
	/// A project's CodeModel, also its VCCodeModel: the classes its sources declare.
	/// </summary>
	public class CodeModel
	{
		public Parts Classes { get; } = new Parts();

		public Parts CodeElements { get { return Classes; } }

		// class Name [: bases] {
		private static readonly Regex classDecl = new Regex( @"\bclass\s+(\w+)\s*(?::([^{;]*))?\{" );

		public void Read( Item item )
		{
			foreach( Match m in classDecl.Matches( item.FileCodeModel.Text ) )
				Classes.All.Add( new CodeClass( m.Groups[1].Value, m.Groups[2].Value, item ) );
		}
	}

	/// <summary>
	/// A class: a CodeElement, also a VCCodeClass, with its bases by name.
	/// </summary>
	public class CodeClass : Part
	{
		public CodeClass( string name, string bases, Item item )
		{
			Name = name;
			ProjectItem = item;
			Bases = new Parts();
			// template arguments are dropped, and so are public, virtual and the like
			for( string inner = null; inner != bases; )
			{
				inner = bases;
				bases = Regex.Replace( bases, "<[^<>]*>", "" );
			}
			foreach( string b in bases.Split( new[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
				Bases.All.Add( new Part { Name = b.Trim().Split( ' ', '\t', '\n', '\r' ).Last() } );
		}

		public vsCMElement Kind { get { return vsCMElement.vsCMElementClass; } }
		public Parts Bases { get; private set; }
		public Item ProjectItem { get; private set; }
	}
}
