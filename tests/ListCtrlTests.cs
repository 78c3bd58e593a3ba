/*
 * Tests the list's in-place editors on a bare form holding one InvCmdsListCtrl with four column
 * definitions and two rows, the second gray. Each test opens an editor with EditSubLabel, finds it
 * among the list's child controls by name, changes it, presses Enter or Escape through Host.Key,
 * and checks the cell. Dispose closes the form, and xUnit builds a new instance per test, so each
 * test starts from unedited rows.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace InvAddInWiz7.Tests
{
	/// <summary>
	/// The in-place editors of the commands list, in a list of four columns: text, combo, check
	/// list, and one whose CanEdit refuses.
	/// </summary>
	public class ListCtrlTests : IDisposable
	{
		readonly InvCmdsListCtrl list = new InvCmdsListCtrl { View = View.Details, Dock = DockStyle.Fill };
		readonly Form form = new Form { ClientSize = new Size( 400, 300 ) };
		readonly ListViewItem row = new ListViewItem( new[] { "abc", "False", "ipt", "keep" } );

		public ListCtrlTests()
		{
			for( int i = 0; i < 4; i++ )
				list.Columns.Add( "column" + i, 90 );
			InvCmdsListCtrlDef refused = new InvCmdsListCtrlDef { colIndex = 3 };
			// Returning false for every item makes column 3 never editable.
			refused.CanEditCallback += item => false;
			list.colsDef = new[] {
				new InvCmdsListCtrlDef { colIndex = 0, lengthLimit = 5, bCaseSensitive = false },
				new InvCmdsListCtrlDef { colIndex = 1, colType = InvCmdsListCtrlDef.ColumnType.Combobox, colValues = new[] { "False", "True" } },
				new InvCmdsListCtrlDef { colIndex = 2, colType = InvCmdsListCtrlDef.ColumnType.Checklistbox,
					colValues = new[] { "Part [ipt]", "Assembly [iam]", "Drawing [idw]" } },
				refused };
			list.Items.Add( row );
			list.Items.Add( new ListViewItem( new[] { "gray", "", "", "" } ) { BackColor = Color.FromArgb( 224, 224, 224 ) } );
			form.Controls.Add( list );
			// The form is shown so the editors can become visible.
			form.Show();
		}

		public void Dispose()
		{
			form.Close();
		}

		[Fact]
		public void TextBoxLimitsLowersAndSavesOnEnterOnly()
		{
			list.EditSubLabel( 0, 0 );
			TextBox edit = (TextBox)list.Controls["edit"];
			// Column 0's definition gives MaxLength 5, and bCaseSensitive false gives lower-case
			// input.
			Assert.Equal( new object[] { true, "abc", 5, CharacterCasing.Lower }, new object[] { edit.Visible, edit.Text, edit.MaxLength, edit.CharacterCasing } );
			edit.Text = "xyz";
			// Escape hides the editor and keeps the old text; only Enter saves.
			Host.Key( edit, Keys.Escape );
			Assert.False( edit.Visible );
			Assert.Equal( "abc", row.Text );

			list.EditSubLabel( 0, 0 );
			edit.Text = "new";
			Host.Key( edit, Keys.Enter );
			Assert.False( edit.Visible );
			Assert.Equal( "new", row.Text );
		}

		[Fact]
		public void ComboDropsItsChoicesAndPutsThePickedOne()
		{
			list.EditSubLabel( 0, 1 );
			Control combo = list.Controls["combo"];
			Host.Call( combo, "OnGotFocus", EventArgs.Empty );
			ListBox drop = (ListBox)list.Controls["listbox"];
			Assert.True( drop.Visible );
			Assert.Equal( new object[] { "False", "True" }, drop.Items.Cast<object>() );
			Assert.Equal( 0, drop.SelectedIndex );
			// The drop list opens right under the combo and stays within the list's client area;
			// the cell's False selects index 0.
			Assert.Equal( combo.Bottom, drop.Top );
			Assert.True( list.ClientRectangle.Contains( drop.Bounds ) );

			drop.SelectedIndex = 1;
			Host.Key( drop, Keys.Enter );
			Assert.False( drop.Visible || combo.Visible );
			Assert.Equal( "True", row.SubItems[1].Text );
		}

		[Fact]
		public void CheckListPutsTheCheckedKeys()
		{
			list.EditSubLabel( 0, 2 );
			CheckedListBox check = (CheckedListBox)list.Controls["checkListbox"];
			// The cell text ipt checks Part [ipt], the item whose bracketed key matches; the box
			// must be tall enough for all three items.
			Assert.Equal( new[] { 0 }, check.CheckedIndices.Cast<int>() );
			Assert.True( check.Height >= 3 * check.ItemHeight );
			Assert.True( list.ClientRectangle.Contains( check.Bounds ) );

			check.SetItemChecked( 2, true );
			Host.Key( check, Keys.Enter );
			Assert.False( check.Visible );
			// Checked keys are joined with | in item order, so Part and Drawing give ipt|idw.
			Assert.Equal( "ipt|idw", row.SubItems[2].Text );
		}

		[Fact]
		public void RefusedCellsAndGrayRowsAreNotEdited()
		{
			Control edit = list.Controls["edit"];
			list.EditSubLabel( 0, 3 );
			Assert.False( edit.Visible );

			// a second click on the selected row edits it, unless it is gray
			foreach( ListViewItem item in list.Items )
			{
				item.Selected = true;
				// A point just inside the row, clicked while the row is already selected.
				Point at = new Point( item.Bounds.X + 5, item.Bounds.Y + 2 );
				MouseEventArgs click = new MouseEventArgs( MouseButtons.Left, 1, at.X, at.Y, 0 );
				Host.Call( list, "OnMouseDown", click );
				Host.Call( list, "OnMouseUp", click );
				// Only the white row opens the editor; the gray one does not.
				Assert.Equal( item == row, edit.Visible );
				item.Selected = false;
				edit.Hide();
			}
		}
	}
}
