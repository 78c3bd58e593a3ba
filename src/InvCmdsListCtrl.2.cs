using System;
using System.Windows.Forms;
using InvAddInWiz7;

namespace InvAddInWiz7
{
	/// <summary>
	/// Callbacks that let the owner of a list control decide whether an item may be edited and
	/// check new text, which can be changed by reference.
	/// </summary>
	public delegate bool InvCmdsListCtrlDefCanEdit( ListViewItem item );
	public delegate bool InvCmdsListCtrlDefValidate( ListViewItem item, ref String text );
}//namespace
