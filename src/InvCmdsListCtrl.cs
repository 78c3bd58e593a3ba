/*
 * Makes a ListView edit its cells in place. A left click on an item that is already the only
 * selection arms editing in OnMouseDown. OnMouseUp on the same item maps the point to a column
 * with HitTestEx and calls EditSubLabel. EditSubLabel places one of four hidden child editors over
 * the cell, picked by the matching colsDef entry. SaveText writes a value back to the cell that
 * EditSubLabel remembered, but only if the column's Validate accepts it. colsDef must be set
 * before editing, since both methods walk it.
 */
using System ;
using System.Drawing ;
using System.Windows.Forms ;

namespace InvAddInWiz7
{
	public class InvCmdsListCtrl : ListView 
	{
		private InvCmdsTextBoxCtrl edit ;
		private InvCmdsComboCtrl combo ;
		private InvCmdsComboListBoxCtrl listbox ;
		private InvCmdsCheckListBoxCtrl checkListbox ;
		/// <summary>
		/// The item and column opened by the last EditSubLabel call; SaveText writes to this cell.
		/// Both start at -1.
		/// </summary>
		private int itemIndex ;
		private int subItemIndex ;
		/// <summary>
		/// Armed only when the pressed item was already the sole selection, so the first click
		/// selects a row and a later click on it edits.
		/// </summary>
		private bool goEdit ;

		/// <summary>
		/// Per-column editing rules matched by their colIndex; a column with no entry is edited
		/// with a plain text box.
		/// </summary>
		public InvCmdsListCtrlDef [] colsDef = null ;

		public InvCmdsListCtrl ()
		{
			this.goEdit = false ;
			this.itemIndex = -1 ;
			this.subItemIndex = -1 ;
			this.edit = new InvCmdsTextBoxCtrl () ;
			this.listbox = new InvCmdsComboListBoxCtrl () ;
			this.combo = new InvCmdsComboCtrl (this.listbox) ;
			this.checkListbox = new InvCmdsCheckListBoxCtrl () ;

			// The editors start hidden and are added as child controls, so they draw over the list
			// when shown on a cell.
			this.SuspendLayout () ;
				// 
				// edit
				// 
			this.edit.Name = "edit" ;
			this.edit.Parent = this ;
			this.edit.Location = new System.Drawing.Point(376, 0) ;
			this.edit.AutoSize = false ;
			this.edit.Size = new System.Drawing.Size(100, 20) ;
			this.edit.TabIndex = 1 ;
			this.edit.Visible = false ;
			this.edit.BorderStyle = System.Windows.Forms.BorderStyle.None ;
			this.edit.HideSelection = true ;
			this.edit.Text = "" ;
			this.edit.AcceptsReturn = true ;
			this.edit.AcceptsTab = true ;
				// 
				// combo
				// 
			this.combo.Name = "combo" ;
			this.combo.Parent = this ;
			this.combo.Location = new System.Drawing.Point(376, 0) ;
			this.combo.Size = new System.Drawing.Size(100, 20) ;
			this.combo.TabIndex = 2 ;
			this.combo.Visible = false ;
				// 
				// listbox
				// 
			this.listbox.Name = "listbox" ;
			this.listbox.Parent = this ;		
			this.listbox.Location = new System.Drawing.Point(0, 0) ;
			this.listbox.Size = new System.Drawing.Size(100, 20);
			this.listbox.TabIndex = 3 ;
			this.listbox.Visible = false ;
			this.listbox.SelectionMode = System.Windows.Forms.SelectionMode.One ;
			this.listbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle ;
			this.listbox.Sorted = false ;
				// 
				// checkListbox
				// 
			this.checkListbox.Name = "checkListbox" ;
			this.checkListbox.Parent = this ;		
			this.checkListbox.Location = new System.Drawing.Point(0, 0) ;
			this.checkListbox.Size = new System.Drawing.Size(100, 20);
			this.checkListbox.TabIndex = 4 ;
			this.checkListbox.Visible = false ;
			this.checkListbox.SelectionMode = System.Windows.Forms.SelectionMode.One ;
			this.checkListbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle ;
			this.checkListbox.Sorted = false ;
				// 
				// InvCmdsListCtrl
				// 
			this.Controls.Add (this.edit) ;
			this.Controls.Add (this.combo) ;
			this.Controls.Add (this.listbox) ;
			this.Controls.Add (this.checkListbox) ;
		
			this.ResumeLayout (false) ;
		}
		
		protected override void OnMouseDown (MouseEventArgs e)
		{
			ListViewItem lvi = this.GetItemAt (e.X, e.Y) ;
			if (e.Button == MouseButtons.Left) 
			{
				this.goEdit = false ;
				// Tested before base.OnMouseDown runs, so the selection still reflects the state
				// before this click.
				if (lvi != null && this.SelectedItems.Count == 1 && this.SelectedItems [0] == lvi) 
				{
					this.goEdit = true ;
				}	
			}
			base.OnMouseDown (e);
		}
		
		protected override void OnMouseUp (MouseEventArgs e)
		{
			base.OnMouseUp (e);
			ListViewItem lvi = this.GetItemAt (e.X, e.Y);
			if (this.goEdit && lvi != null && this.SelectedItems.Count != 0 && this.SelectedItems [0] == lvi)
			{
				int colIndex = 0 ;
				int itemIndex = this.HitTestEx (new Point (e.X, e.Y), ref colIndex) ;
				// Rows painted with this gray background are never opened for editing.
				if (lvi.BackColor != Color.FromArgb (224, 224, 224)) // gray 
				{
					this.EditSubLabel (itemIndex, colIndex);
				}
				this.goEdit = false ;
			}
		}
		
		/// <summary>
		/// Returns the item index under the point and sets column by adding column widths from the
		/// item's left edge. With columns 100 and 80 wide and the item at X=0, X=130 falls in
		/// [100,180), so column is 1. Outside Details view column stays 0; past the last column it
		/// returns -1.
		/// </summary>
		public int HitTestEx (Point point, ref int column)
		{
			column = 0 ;
			Rectangle bounds = this.Items [0].Bounds ;
			ListViewItem item = this.GetItemAt (point.X, point.Y);

			if (this.View != System.Windows.Forms.View.Details)
			{
				return (item.Index) ;
			}

			Rectangle rc = item.Bounds ;
			rc.Width = 0 ;
			foreach (ColumnHeader ch in this.Columns)
			{
				rc.Width = ch.Width ;
				if (rc.Contains (point))
				{
					column = ch.Index ;
					return (item.Index) ;
				}
				rc.X = rc.Right ;
			}
			return -1;
		}
		
		public void EditSubLabel (int nItem, int nCol)
		{
			this.EnsureVisible (nItem);
			// A column index beyond the header count opens no editor.
			if (nCol >= this.Columns.Count)
			{
				return ;
			}
			
			// Get the item that was clicked
			ListViewItem item = this.Items [nItem];
			
			// Calculate the bounds of the cell
			Rectangle rc = item.Bounds;
			rc.Width = 0;
			
			// Find its bounds
			foreach (ColumnHeader colHeader in this.Columns)
			{
				// Builds the cell rectangle with the same width walk as HitTestEx and stops at
				// column nCol.
				rc.Width = colHeader.Width;
				
				if (colHeader.Index == nCol) 
					break;
				
				rc.X = rc.Right;
			}
			this.itemIndex = nItem ;
			this.subItemIndex = nCol ;

			// get the corresponding edition definition
			InvCmdsListCtrlDef colDef = null ;
			// Linear search; the first definition with this column index wins.
			for (int i = this.colsDef.GetLowerBound (0) ; i <= this.colsDef.GetUpperBound (0) ; i ++)
			{
				if (((InvCmdsListCtrlDef) this.colsDef.GetValue (i)).colIndex == this.subItemIndex)
				{
					colDef = (InvCmdsListCtrlDef) this.colsDef.GetValue (i) ;
					break ;
				}
			}

			// CanEdit lets a definition block editing of this particular item.
			if (colDef != null && ! colDef.CanEdit (item)) 
			{
				return ;
			}

			if (colDef == null || colDef.colType == InvCmdsListCtrlDef.ColumnType.Textbox) 
			{
				this.edit.Text = "" ;
				// The sub-item may not exist yet, in which case the editor opens empty.
				if (this.subItemIndex < item.SubItems.Count && this.subItemIndex != -1)
				{
					this.edit.Text = item.SubItems [this.subItemIndex].Text ;
				}
				this.edit.SetBounds (rc.X, rc.Y, rc.Width, rc.Height);
				// 32767 is the default limit unless the definition sets lengthLimit.
				this.edit.MaxLength = 32767 ;
				if (colDef != null && colDef.lengthLimit != -1) 
					this.edit.MaxLength = colDef.lengthLimit ;
				this.edit.CharacterCasing = System.Windows.Forms.CharacterCasing.Normal ;
				// Columns that are not case sensitive force typed text to lower case.
				if (colDef != null && ! colDef.bCaseSensitive) 
					this.edit.CharacterCasing = System.Windows.Forms.CharacterCasing.Lower ;
				this.edit.Show ();
				this.edit.SelectAll () ;
				this.edit.Focus ();
			}
			else if (colDef.colType == InvCmdsListCtrlDef.ColumnType.Combobox) 
			{
				this.combo.SetBounds (rc.X, rc.Y, rc.Width, rc.Height);
				this.combo.Items.Clear () ;
				this.combo.Items.AddRange (colDef.colValues) ;
				this.combo.Text = "" ;
				if (this.subItemIndex < item.SubItems.Count && this.subItemIndex != -1)
				{
					this.combo.Text = item.SubItems [this.subItemIndex].Text ;
				}
				this.combo.Show ();
				this.combo.Focus ();
			}
			else if (colDef.colType == InvCmdsListCtrlDef.ColumnType.Checklistbox) 
			{
				this.checkListbox.Items.Clear () ;
				this.checkListbox.Items.AddRange (colDef.colValues) ;
				if (this.subItemIndex < item.SubItems.Count && this.subItemIndex != -1)
				{
					for (int i = 0 ; i < this.checkListbox.Items.Count ; i ++)
					{					
						// Each entry's token is the text inside its last [ ] pair. It is checked
						// when the cell text contains that token, so "Read [R]" is checked for a
						// cell reading "RW".
						string s = (string) this.checkListbox.Items [i] ;					
						int lf, lb ;
						lf = s.LastIndexOf ('[') ;
						lb = s.LastIndexOf (']') ;
						if (lf != -1 && lb != -1) 
						{
							s = s.Substring (lf + 1, lb - lf - 1) ;
							if (item.SubItems [this.subItemIndex].Text.IndexOf (s) != -1) 
								this.checkListbox.SetItemChecked (i, true) ;
						}
					}
				}
				// The list takes its bounds from its own calculation based on the cell, not the
				// cell rectangle itself.
				Rectangle calcRc = this.checkListbox.CalculateListboxBounds (rc) ;
				this.checkListbox.SetBounds (calcRc.X, calcRc.Y, calcRc.Width, calcRc.Height);
				this.checkListbox.Show ();
				this.checkListbox.Focus ();
			}
		}
		
		public void SaveText (string text)
		{
			// get the corresponding edition definition
			InvCmdsListCtrlDef colDef = null ;
			for (int i = this.colsDef.GetLowerBound (0) ; i <= this.colsDef.GetUpperBound (0) ; i ++)
			{
				if (((InvCmdsListCtrlDef) this.colsDef.GetValue (i)).colIndex == this.subItemIndex)
				{
					colDef = (InvCmdsListCtrlDef) this.colsDef.GetValue (i) ;
					break ;
				}
			}
			// Validate may rewrite text through ref; if it returns false the cell keeps its old
			// value.
			if ( colDef == null || colDef.Validate (this.Items [this.itemIndex], ref text))
			{
				// Pads with empty sub-items until the index exists; with 2 sub-items and index 4,
				// three are added.
				while (this.subItemIndex >= this.Items [this.itemIndex].SubItems.Count)
					this.Items [this.itemIndex].SubItems.Add ("") ;
				this.Items [this.itemIndex].SubItems [this.subItemIndex].Text = text ;
			}
		}
	}
}
