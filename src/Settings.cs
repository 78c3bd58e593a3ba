using System;
using System.IO;

namespace InvAddInWiz7
{
	/// <summary>
	/// The add-in's settings: the key=value lines of AddInBaseConfigName.ini in the folder
	/// AddInCompany\AddInProductName under the user's application data folder.
	/// </summary>
	public class Settings
	{
		public static string FileName
		{
			get
			{
				return Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ),
					Connect.AddInCompany, Connect.AddInProductName, Connect.AddInBaseConfigName + ".ini" );
			}
		}

		/// <summary>
		/// Returns the value of key, or defaultValue when the file or the key is missing.
		/// </summary>
		public static string Get( string key, string defaultValue )
		{
			if( !File.Exists( FileName ) )
				return defaultValue;

			foreach( string line in File.ReadAllLines( FileName ) )
			{
				int eq = line.IndexOf( '=' );
				if( eq > 0 && line.Substring( 0, eq ).Trim() == key )
					return line.Substring( eq + 1 ).Trim();
			}
			return defaultValue;
		}
	}
}
