using System ;
using System.Drawing ;
using System.Windows.Forms ;

namespace InvAddInWiz7
{
	/// <summary>
	/// Closes the in-place editors of an InvCmdsListCtrl, the list being their parent: hides them
	/// and puts the text into the edited cell, unless the text is null.
	/// </summary>
	internal class InvCmdsEditCtrl
	{
		// hiding a focused editor makes it leave, which would close it a second time
		private static bool closing = false ;

		public static void Close (string text, params Control [] editors)
		{
			if (closing || ! editors [0].Visible)
				return ;
			closing = true ;
			InvCmdsListCtrl list = (InvCmdsListCtrl) editors [0].Parent ;
			foreach (Control editor in editors)
				editor.Hide () ;
			list.Focus () ;
			if (text != null)
				list.SaveText (text) ;
			closing = false ;
		}
	}

	/// <summary>
	/// Text editor of a cell: Enter or leaving it puts its text into the cell, Esc drops the edit.
	/// </summary>
	public class InvCmdsTextBoxCtrl : TextBox
	{
		protected override void OnVisibleChanged (EventArgs e)
		{
			base.OnVisibleChanged (e) ;
			// a new window comes in front of the windows the list itself may hold
			if (this.Visible)
				this.RecreateHandle () ;
		}

		protected override void OnKeyDown (KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
			{
				InvCmdsEditCtrl.Close (e.KeyCode == Keys.Enter ? this.Text : null, this) ;
				e.Handled = true ;
			}
			base.OnKeyDown (e) ;
		}

		protected override void OnLeave (EventArgs e)
		{
			InvCmdsEditCtrl.Close (this.Text, this) ;
			base.OnLeave (e) ;
		}
	}

	/// <summary>
	/// Combo editor of a cell: when it gets the focus its choices drop down in the list box the
	/// list hands it, under the combo and inside the list.
	/// </summary>
	public class InvCmdsComboCtrl : ComboBox
	{
		private InvCmdsComboListBoxCtrl listbox ;

		public InvCmdsComboCtrl (InvCmdsComboListBoxCtrl listbox)
		{
			this.listbox = listbox ;
			this.listbox.combo = this ;
		}

		protected override void OnVisibleChanged (EventArgs e)
		{
			base.OnVisibleChanged (e) ;
			// a new window comes in front of the windows the list itself may hold
			if (this.Visible)
				this.RecreateHandle () ;
		}

		protected override void OnGotFocus (EventArgs e)
		{
			base.OnGotFocus (e) ;
			this.listbox.Items.Clear () ;
			foreach (object choice in this.Items)
				this.listbox.Items.Add (choice) ;
			this.listbox.SelectedIndex = this.FindStringExact (this.Text) ;

			// below the combo, or above it when the list ends first
			Rectangle rc = new Rectangle (this.Left, this.Bottom, this.Width,
				this.listbox.ItemHeight * this.Items.Count + 4) ;
			if (rc.Bottom > this.Parent.ClientSize.Height)
				rc.Y = Math.Max (0, this.Top - rc.Height) ;
			this.listbox.Bounds = rc ;
			this.listbox.Show () ;
			this.listbox.Focus () ;
		}

		/// <summary>
		/// Puts the picked choice into the cell, or nothing when it is null, and closes.
		/// </summary>
		public void Pick (object choice)
		{
			InvCmdsEditCtrl.Close (choice == null ? null : choice.ToString (), this, this.listbox) ;
		}
	}

	/// <summary>
	/// Drop-down of InvCmdsComboCtrl: a click or Enter picks the selected choice, Esc or leaving
	/// it cancels.
	/// </summary>
	public class InvCmdsComboListBoxCtrl : ListBox
	{
		public InvCmdsComboCtrl combo ;

		protected override void OnVisibleChanged (EventArgs e)
		{
			base.OnVisibleChanged (e) ;
			if (this.Visible)
				this.RecreateHandle () ;
		}

		protected override void OnMouseUp (MouseEventArgs e)
		{
			base.OnMouseUp (e) ;
			if (this.SelectedItem != null)
				this.combo.Pick (this.SelectedItem) ;
		}

		protected override void OnKeyDown (KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter && this.SelectedItem != null)
				this.combo.Pick (this.SelectedItem) ;
			else if (e.KeyCode == Keys.Escape)
				this.combo.Pick (null) ;
			base.OnKeyDown (e) ;
		}

		protected override void OnLeave (EventArgs e)
		{
			this.combo.Pick (null) ;
			base.OnLeave (e) ;
		}
	}

	/// <summary>
	/// Check list editor of a cell: when it closes, by Enter or by leaving it, the keys of the
	/// checked items, the text between an item's last [ and ], go into the cell joined by "|".
	/// Esc drops the edit.
	/// </summary>
	public class InvCmdsCheckListBoxCtrl : CheckedListBox
	{
		public InvCmdsCheckListBoxCtrl ()
		{
			this.CheckOnClick = true ;
		}

		protected override void OnVisibleChanged (EventArgs e)
		{
			base.OnVisibleChanged (e) ;
			// a new window comes in front of the windows the list itself may hold
			if (this.Visible)
				this.RecreateHandle () ;
		}

		/// <summary>
		/// Bounds at the cell, tall enough for all items, moved or cut to stay inside the list.
		/// </summary>
		public Rectangle CalculateListboxBounds (Rectangle cell)
		{
			Size area = this.Parent.ClientSize ;
			Rectangle rc = new Rectangle (cell.X, cell.Y, Math.Min (cell.Width, area.Width),
				Math.Min (this.ItemHeight * this.Items.Count + 4, area.Height)) ;
			rc.X = Math.Max (0, Math.Min (rc.X, area.Width - rc.Width)) ;
			rc.Y = Math.Max (0, Math.Min (rc.Y, area.Height - rc.Height)) ;
			return rc ;
		}

		private string CheckedKeys ()
		{
			string keys = "" ;
			foreach (object item in this.CheckedItems)
			{
				string s = item.ToString () ;
				int lf = s.LastIndexOf ('['), lb = s.LastIndexOf (']') ;
				if (lf != -1 && lb > lf)
					keys += (keys.Length > 0 ? "|" : "") + s.Substring (lf + 1, lb - lf - 1) ;
			}
			return keys ;
		}

		protected override void OnKeyDown (KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
			{
				InvCmdsEditCtrl.Close (e.KeyCode == Keys.Enter ? this.CheckedKeys () : null, this) ;
				e.Handled = true ;
			}
			base.OnKeyDown (e) ;
		}

		protected override void OnLeave (EventArgs e)
		{
			InvCmdsEditCtrl.Close (this.CheckedKeys (), this) ;
			base.OnLeave (e) ;
		}
	}
}
