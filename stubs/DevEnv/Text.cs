// Part of the IDE stand-in: the source text of a C++ file as the IDE's code model and editor
// points give it, with the IDE's find syntax. Every edit is saved to the file.
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using EnvDTE;

namespace DevEnv
{
	/// <summary>
	/// A .cpp or .h file's FileCodeModel, also its VCFileCodeModel.
	/// </summary>
	public class FileCode
	{
		public string Path { get; private set; }
		public string Text { get; set; }

		public FileCode( string path )
		{
			Path = path;
			Text = File.ReadAllText( path );
		}

		public string Language { get { return "{B5E9BD32-6D3E-4B5D-925E-8A43B79820B4}"; } }
		public Point StartPoint { get { return new Point( this, 1 ); } }
		public Point EndPoint { get { return new Point( this, Text.Length + 1 ); } }

		public void Save()
		{
			File.WriteAllText( Path, Text );
		}

		public int LineOf( int offset )
		{
			return Text.Substring( 0, offset - 1 ).Split( '\n' ).Length;
		}
	}

	/// <summary>
	/// A TextPoint or EditPoint: a 1-based character offset into a file's text.
	/// </summary>
	public class Point
	{
		private readonly FileCode file;

		public Point( FileCode file, int offset )
		{
			this.file = file;
			AbsoluteCharOffset = offset;
		}

		public int AbsoluteCharOffset { get; private set; }

		public Point CreateEditPoint()
		{
			return new Point( file, AbsoluteCharOffset );
		}

		public void MoveToAbsoluteOffset( int offset )
		{
			AbsoluteCharOffset = offset;
		}

		// the 0-based start and the length of the text between this point and another, or a count
		private void Span( object pointOrCount, out int start, out int length )
		{
			int other = pointOrCount is Point ? ( (Point)pointOrCount ).AbsoluteCharOffset : AbsoluteCharOffset + (int)pointOrCount;
			start = Math.Min( other, AbsoluteCharOffset ) - 1;
			length = Math.Abs( other - AbsoluteCharOffset );
		}

		public string GetText( object pointOrCount )
		{
			int start, length;
			Span( pointOrCount, out start, out length );
			return file.Text.Substring( start, length );
		}

		public void Insert( string text )
		{
			file.Text = file.Text.Insert( AbsoluteCharOffset - 1, text );
			AbsoluteCharOffset += text.Length;
			file.Save();
		}

		public void ReplaceText( object pointOrCount, string text, int flags )
		{
			int start, length;
			Span( pointOrCount, out start, out length );
			file.Text = file.Text.Remove( start, length ).Insert( start, text );
			AbsoluteCharOffset = start + 1;
			file.Save();
		}

		/// <summary>
		/// Searches forward from this point; a match moves this point to its start and end to its
		/// end, and tags holds the whole match and then each {} tagged group.
		/// </summary>
		public bool FindPattern( string pattern, int options, ref Point end, ref Ranges tags )
		{
			RegexOptions regexOptions = RegexOptions.Multiline;
			if( ( options & (int)vsFindOptions.vsFindOptionsMatchCase ) == 0 )
				regexOptions |= RegexOptions.IgnoreCase;
			bool isRegex = ( options & (int)vsFindOptions.vsFindOptionsRegularExpression ) != 0;
			Match match = new Regex( isRegex ? Translate( pattern ) : Regex.Escape( pattern ), regexOptions )
				.Match( file.Text, AbsoluteCharOffset - 1 );
			if( !match.Success )
				return false;

			AbsoluteCharOffset = match.Index + 1;
			end = new Point( file, match.Index + match.Length + 1 );
			tags = new Ranges( file, match );
			return true;
		}

		/// <summary>
		/// The IDE's find syntax in .NET's: {} tags a group, () only groups, [] and \ escapes as
		/// they are.
		/// </summary>
		public static string Translate( string pattern )
		{
			StringBuilder regex = new StringBuilder();
			bool inSet = false;
			for( int i = 0; i < pattern.Length; i++ )
			{
				char c = pattern[i];
				if( c == '\\' && i + 1 < pattern.Length )
					regex.Append( c ).Append( pattern[++i] );
				else if( inSet || c == '[' )
				{
					inSet = c != ']';
					regex.Append( c );
				}
				else if( c == '{' )
					regex.Append( '(' );
				else if( c == '}' )
					regex.Append( ')' );
				else if( c == '(' )
					regex.Append( "(?:" );
				else
					regex.Append( c );
			}
			return regex.ToString();
		}
	}

	/// <summary>
	/// The TextRanges of a match: range 1 is the whole match, then one range per tagged group.
	/// </summary>
	public class Ranges
	{
		private readonly FileCode file;
		private readonly Match match;

		public Ranges( FileCode file, Match match )
		{
			this.file = file;
			this.match = match;
		}

		public int Count { get { return match.Groups.Count; } }

		public Range Item( int index )
		{
			Group group = match.Groups[index - 1];
			return new Range( new Point( file, group.Index + 1 ), new Point( file, group.Index + group.Length + 1 ) );
		}
	}

	public class Range
	{
		public Range( Point start, Point end )
		{
			StartPoint = start;
			EndPoint = end;
		}

		public Point StartPoint { get; private set; }
		public Point EndPoint { get; private set; }
	}
}
