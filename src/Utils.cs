using System;

namespace InvAddInWiz7
{
	/// <summary>
	/// String array utilities.
	/// </summary>
	public class Utils
	{
		public Utils()
		{
		}

        // split and trim returned string elements
		public static string[] SplitAndTrim( string delimiters, string text )
		{
			char[] Delimeters = delimiters.ToCharArray();
			string[] Fields = new string[0];
			int nDelimeterLocation;

			text = text.Trim();		// trim beginning & end
			while ( text.Length > 0 )
			{
				// find the first delimeter
				nDelimeterLocation = text.IndexOfAny( Delimeters );

				// no delimeters left, add remainder to string
				if ( -1 == nDelimeterLocation )
				{
					Fields = ConcatStringArrays( Fields, text );
					break;
				}

				Fields = ConcatStringArrays( Fields, text.Substring( 0, nDelimeterLocation ).Trim() );
				// Trimming the rest here means the last piece is already trimmed when no delimiter
				// is left.
				text = text.Substring( nDelimeterLocation + 1 ).Trim();	// move to the delimter & trim leading space
      		}//while text.Length

			return Fields;
		}// SplitAndTrim

        //  concatenate two string arrays, (put a2 on the end of a1)
		public static string[] ConcatStringArrays( string[] a1, string[] a2 )
		{
			string[] result = new string[ a1.Length + a2.Length ];

			// copy the array elements in a1 to the first part of the new array
			Array.Copy( a1, a1.GetLowerBound(0), result, 0, a1.Length );

			// copy the array elements in a2 to the remainder of the new array
			if( a2.Length > 0 )
				Array.Copy( a2, a2.GetLowerBound(0), result, a1.Length, a2.Length );

			return result;
		}// ConcatStringArrays

        //  concatenate string to end of string array, 
        public static string[] ConcatStringArrays( string[] a1, string st )
        {
            string[] result = new string[a1.Length+1];

            // copy the array elements in a1 to the first part of the new array
            Array.Copy( a1, a1.GetLowerBound( 0 ), result, 0, a1.Length );

            // put the string in the last element
            result[a1.Length] = st;

            return result;
        }// ConcatStringArrays

        /// <summary>
        /// Returns the designer window for the item. If the item is not open yet, it is opened
        /// hidden so the caller can use the designer without showing it.
        /// </summary>
        static public EnvDTE.Window GetProjectItemWindow( EnvDTE.ProjectItem prjItem )
        {
            EnvDTE.Window wdw = null;

            if( prjItem.get_IsOpen( EnvDTE.Constants.vsViewKindDesigner ) == false )
            {
                wdw = prjItem.Open( EnvDTE.Constants.vsViewKindDesigner );
                wdw.Visible = false;
            }
            else
            {
                wdw = prjItem.DTE.Windows.Item( prjItem );
            }

            return wdw;
        }// GetProjectItemWindow
    }// Utils
}//namespace
