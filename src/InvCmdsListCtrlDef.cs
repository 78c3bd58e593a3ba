using System;
using System.Windows.Forms;

namespace InvAddInWiz7
{
	/// <summary>
	/// Callbacks that let the owner of a list control decide whether an item may be edited and
	/// check new text, which can be changed by reference.
	/// </summary>
	public delegate bool InvCmdsListCtrlDefCanEdit( ListViewItem item );
	public delegate bool InvCmdsListCtrlDefValidate( ListViewItem item, ref String text );

	/// <summary>
	/// How one column of an InvCmdsListCtrl is edited: the editor kind, the fixed values of a combo
	/// or check list, the text limits, and the owner's callbacks.
	/// </summary>
	public class InvCmdsListCtrlDef
	{
		/// <summary>
		/// Editbox is the dialog's name for the text box editor.
		/// </summary>
		public enum ColumnType
		{
			Textbox,
			Combobox,
			Checklistbox,
			Editbox = Textbox
		}
		public int colIndex = 0;
		public ColumnType colType = ColumnType.Textbox;
		public String[] colValues = new String[0];
		// -1: no limit
		public int lengthLimit = -1;
		public bool bCaseSensitive = true;

		public event InvCmdsListCtrlDefCanEdit CanEditCallback;
		public event InvCmdsListCtrlDefValidate ValidateCallback;

		public bool CanEdit( ListViewItem item )
		{
			return CanEditCallback == null || CanEditCallback( item );
		}
		public bool Validate( ListViewItem item, ref String text )
		{
			return ValidateCallback == null || ValidateCallback( item, ref text );
		}
	}
}//namespace
