/*
 * Shows a modal editor for the add-in commands of one or more projects, held in the projectsDefs
 * array, one project at a time. Picking a project in the combo writes the current rows back into
 * their command objects with SaveDataFromControl, then reloads the list from the newly selected
 * project's addinCommands. Each row's Tag is the command object it edits, and its background
 * colour carries state: gray marks a pending delete, peach an old-style definition, white the
 * rest. The list is synced into the objects only on a project switch, a double-click or Ok, and
 * Cancel does not sync.
 */
namespace InvAddInWiz7
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.Windows.Forms;

	/// <summary>
	/// Because rows edit the same command objects stored in projectsDefs, edits already synced by a
	/// project switch stay in those objects even if the dialog is later cancelled.
	/// </summary>
	public class InvVC6CmdsDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button OkButtonCtrl;
		private System.Windows.Forms.Button CancelButtonCtrl;
		private InvAddInWiz7.InvCmdsListCtrl CommandList;
		private System.Windows.Forms.ContextMenu CommandListContextMenu;
		private System.Windows.Forms.MenuItem mnuItemNew;
		private System.Windows.Forms.MenuItem mnuItemDuplicate;
		private System.Windows.Forms.MenuItem mnuItemDel;
		private System.Windows.Forms.ComboBox projectList;
		private System.Windows.Forms.Label projectLabel;
		private System.Windows.Forms.Label commandListLabel;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.ColumnHeader name;
		private System.Windows.Forms.ColumnHeader displayName;
		private System.Windows.Forms.ColumnHeader enabled;
		private System.Windows.Forms.ColumnHeader cmdTooltip;
		private System.Windows.Forms.ColumnHeader cmdDesc;
		private System.Windows.Forms.MenuItem mnuItemConvert;

		/// <summary>
		/// Per-column editing rules handed to CommandList; each colIndex is taken from the matching
		/// header, so the rules follow the header order.
		/// </summary>
		private InvAddInWiz7.InvCmdsListCtrlDef nameDef;
		private InvAddInWiz7.InvCmdsListCtrlDef displayNameDef;
		private InvAddInWiz7.InvCmdsListCtrlDef enabledDef;
		private InvAddInWiz7.InvCmdsListCtrlDef tooltipDef;
		private InvAddInWiz7.InvCmdsListCtrlDef descDef;

		protected EnvDTE._DTE devenv;
		protected Array projectsDefs;

		/// <summary>
		/// Stays null unless a row is double-clicked; the caller can read it after the dialog
		/// closes with OK.
		/// </summary>
		public InvVC6CmdDefinition cmdDblClick;

		private System.ComponentModel.IContainer components;

		protected InvVC6CmdsDlg()
		{
		}
		/// <summary>
		/// Stores the environment and project array, then builds the column rules after
		/// InitializeComponent, which must run first because the rules read the column headers'
		/// Index values.
		/// </summary>
		public InvVC6CmdsDlg(EnvDTE._DTE devenvObj, ref Array projectsDefsObj)
		{
			this.devenv = devenvObj;
			this.projectsDefs = projectsDefsObj;
			this.cmdDblClick = null;

			InitializeComponent();

			nameDef = new InvCmdsListCtrlDef();
			nameDef.colIndex = name.Index;
			nameDef.colType = InvCmdsListCtrlDef.ColumnType.Editbox;
			nameDef.colValues = new string[0];
			nameDef.lengthLimit = 255;
			nameDef.CanEditCallback += new InvCmdsListCtrlDefCanEdit( CanEditCmdName );
			nameDef.ValidateCallback += new InvCmdsListCtrlDefValidate( ValidateCmdName );

			displayNameDef = new InvCmdsListCtrlDef();
			displayNameDef.colIndex = displayName.Index;
			displayNameDef.colType = InvCmdsListCtrlDef.ColumnType.Editbox;
			displayNameDef.colValues = new string[0];
			displayNameDef.lengthLimit = 255;
			displayNameDef.CanEditCallback += new InvCmdsListCtrlDefCanEdit( CanEditDisplayName );

			enabledDef = new InvCmdsListCtrlDef();
			enabledDef.colIndex = enabled.Index;
			enabledDef.colType = InvCmdsListCtrlDef.ColumnType.Combobox;
			// The order matters: index 1 is the text for enabled and index 0 for disabled, both in
			// AddInvCommand and in SaveDataFromControl.
			enabledDef.colValues = new string[] { "False", "True" };

			tooltipDef = new InvCmdsListCtrlDef();
			tooltipDef.colIndex = cmdTooltip.Index;
			tooltipDef.colType = InvCmdsListCtrlDef.ColumnType.Editbox;
			tooltipDef.colValues = new string[0];
			tooltipDef.lengthLimit = 255;

			descDef = new InvCmdsListCtrlDef();
			descDef.colIndex = cmdDesc.Index;
			descDef.colType = InvCmdsListCtrlDef.ColumnType.Editbox;
			descDef.colValues = new string[0];
			descDef.lengthLimit = 255;

			CommandList.colsDef = new InvCmdsListCtrlDef[] { nameDef, displayNameDef, enabledDef, tooltipDef, descDef };
			
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// The project combo and the command list both sort ascending, so an item's index reflects
		/// its sorted place, not the order it was added.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.OkButtonCtrl = new System.Windows.Forms.Button();
			this.CancelButtonCtrl = new System.Windows.Forms.Button();
			this.CommandListContextMenu = new System.Windows.Forms.ContextMenu();
			this.mnuItemNew = new System.Windows.Forms.MenuItem();
			this.mnuItemDuplicate = new System.Windows.Forms.MenuItem();
			this.mnuItemDel = new System.Windows.Forms.MenuItem();
			this.commandListLabel = new System.Windows.Forms.Label();
			this.projectLabel = new System.Windows.Forms.Label();
			this.projectList = new System.Windows.Forms.ComboBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.CommandList = new InvAddInWiz7.InvCmdsListCtrl();
			this.name = new System.Windows.Forms.ColumnHeader();
			this.displayName = new System.Windows.Forms.ColumnHeader();
			this.enabled = new System.Windows.Forms.ColumnHeader();
			this.cmdTooltip = new System.Windows.Forms.ColumnHeader();
			this.cmdDesc = new System.Windows.Forms.ColumnHeader();
			this.mnuItemConvert = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();

			this.OkButtonCtrl.Location = new System.Drawing.Point(200, 456);
			this.OkButtonCtrl.Name = "OkButtonCtrl";
			this.OkButtonCtrl.TabIndex = 9;
			this.OkButtonCtrl.Text = "Ok";
			this.OkButtonCtrl.Click += new System.EventHandler(this.OkButtonCtrl_Click);
			this.CancelButtonCtrl.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelButtonCtrl.Location = new System.Drawing.Point(288, 456);
			this.CancelButtonCtrl.Name = "CancelButtonCtrl";
			this.CancelButtonCtrl.TabIndex = 10;
			this.CancelButtonCtrl.Text = "Cancel";
			this.CancelButtonCtrl.Click += new System.EventHandler(this.CancelButtonCtrl_Click);
			this.CommandListContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
					this.mnuItemNew,
					this.mnuItemDuplicate,
					this.mnuItemDel,
					this.mnuItemConvert});
			this.CommandListContextMenu.Popup += new System.EventHandler(this.CommandListContextMenu_Popup);
			this.mnuItemNew.Index = 0;
			this.mnuItemNew.Text = "&New";
			this.mnuItemNew.Click += new System.EventHandler(this.CommandList_NewInvCommand);
			this.mnuItemDuplicate.Index = 1;
			this.mnuItemDuplicate.Text = "&Duplicate";
			this.mnuItemDuplicate.Click += new System.EventHandler(this.CommandList_DuplicateInvCommand);
			this.mnuItemDel.Index = 2;
			this.mnuItemDel.Text = "&Delete";
			this.mnuItemDel.Click += new System.EventHandler(this.CommandList_DelInvCommand);
			this.mnuItemConvert.Index = 3;
			this.mnuItemConvert.Text = "Convert to new Definition";
			this.mnuItemConvert.Click += new System.EventHandler(this.CommandList_ConvertInvCommand);
			this.commandListLabel.Location = new System.Drawing.Point(8, 56);
			this.commandListLabel.Name = "commandListLabel";
			this.commandListLabel.Size = new System.Drawing.Size(160, 16);
			this.commandListLabel.TabIndex = 3;
			this.commandListLabel.Text = "Inv command list:";
			this.projectLabel.Location = new System.Drawing.Point(8, 8);
			this.projectLabel.Name = "projectLabel";
			this.projectLabel.Size = new System.Drawing.Size(48, 16);
			this.projectLabel.TabIndex = 1;
			this.projectLabel.Text = "&Project:";
			this.projectList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.projectList.Location = new System.Drawing.Point(8, 24);
			this.projectList.Name = "projectList";
			this.projectList.Size = new System.Drawing.Size(544, 21);
			this.projectList.Sorted = true;
			this.projectList.TabIndex = 2;
			this.projectList.SelectionChangeCommitted += new System.EventHandler(this.projectList_SelectionChangeCommitted);
			this.CommandList.AutoArrange = false;
			this.CommandList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
					this.name,
					this.displayName,
					this.enabled,
					this.cmdTooltip,
					this.cmdDesc});
			this.CommandList.ContextMenu = this.CommandListContextMenu;
			this.CommandList.FullRowSelect = true;
			this.CommandList.GridLines = true;
			this.CommandList.Location = new System.Drawing.Point(8, 72);
			this.CommandList.Name = "CommandList";
			this.CommandList.Size = new System.Drawing.Size(544, 376);
			this.CommandList.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.CommandList.TabIndex = 11;
			this.toolTip.SetToolTip(this.CommandList, "Right-click for options/Dbl-click to jump to code");
			this.CommandList.View = System.Windows.Forms.View.Details;
			this.CommandList.DoubleClick += new System.EventHandler(this.CommandList_DoubleClick);
			this.name.Text = "Name";
			this.name.Width = 85;
			this.displayName.Text = "Display Name";
			this.displayName.Width = 150;
			this.enabled.Text = "Enabled";
			this.enabled.Width = 52;
			this.cmdTooltip.Text = "Tooltip";
			this.cmdTooltip.Width = 150;
			this.cmdDesc.Text = "Description";
			this.cmdDesc.Width = 150;

			this.AcceptButton = this.OkButtonCtrl;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.CancelButtonCtrl;
			this.ClientSize = new System.Drawing.Size(560, 487);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
					  this.CommandList,
					  this.projectList,
					  this.projectLabel,
					  this.commandListLabel,
					  this.CancelButtonCtrl,
					  this.OkButtonCtrl});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InvCmdsDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ObjectInv Commands";
			this.Load += new System.EventHandler(this.InvVC6CmdsDlg_Load);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Adds one row for a command: the name as the main text, then display name, enabled text,
		/// tooltip and description as subitems 1 to 4, which is the order SaveDataFromControl reads
		/// back.
		/// </summary>
		public ListViewItem AddInvCommand( InvVC6CmdDefinition cmd )
		{
			ListViewItem item = CommandList.Items.Add(cmd.name);
			item.Tag = cmd;
			item.UseItemStyleForSubItems = true;

			item.SubItems.Add(cmd.displayName);
			item.SubItems.Add(cmd.bEnabled?enabledDef.colValues[1]:enabledDef.colValues[0]);
			item.SubItems.Add(cmd.tooltipSt);
			item.SubItems.Add(cmd.desc);
			if ((cmd.cmdState & InvVC6CmdDefinition.CommandState.Deleted) == InvVC6CmdDefinition.CommandState.Deleted)
			{
				item.BackColor = Color.FromArgb(224,224,224);
			}
			// A deleted row stays gray, so SaveDataFromControl keeps its Deleted flag; only an
			// old-style row that is not deleted shows peach.
			else if (cmd.defType != InvVC6CmdDefs.CREATE_INV6_COMMAND_subitems)
			{
				item.BackColor = Color.FromArgb(253,202,175);
			}

			return item;
		}
		/// <summary>
		/// Only a command still flagged New may be renamed in place; any other command gets a
		/// warning and the edit is refused.
		/// </summary>
		protected bool CanEditCmdName(ListViewItem item)
		{
			InvVC6CmdDefinition cmd = (InvVC6CmdDefinition)item.Tag;
			if ((cmd.cmdState & InvVC6CmdDefinition.CommandState.New) != InvVC6CmdDefinition.CommandState.New)
			{
				System.Windows.Forms.MessageBox.Show("Renaming an exiting command will create a new command handler method!\nThe old command implemetation method will be left into your code.");
				return false;
			}
			return true;
		}
		/// <summary>
		/// Normalises the typed name before accepting it: for example " my cmd " becomes "my_cmd"
		/// and passes, while "a-b" fails on the dash. An empty result has no characters to check
		/// and is accepted.
		/// </summary>
		protected bool ValidateCmdName(ListViewItem item, ref string text)
		{
			text = text.Trim();
			text = text.Replace(" ","_");
			for(int i=0; i<text.Length; i++)
			{
				if (text[i] != '_' && !Char.IsLetterOrDigit(text,i))
				{
					System.Windows.Forms.MessageBox.Show("Invalid command name!");
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Relies on the peach row colour to recognise an old-style command; such rows must be
		/// converted before their display name can change.
		/// </summary>
		protected bool CanEditDisplayName(ListViewItem item)
		{
			if (item.BackColor == Color.FromArgb(253,202,175))
			{
				System.Windows.Forms.MessageBox.Show("You *must* convert the command to Inventor 6.x (and later) system command before editing the 'DisplayName'");
				return false;
			}
			return true;
		}


		/// <summary>
		/// Works on the project currently chosen in the combo and does nothing if no matching
		/// definitions are found.
		/// </summary>
		private void CommandList_NewInvCommand(object sender, System.EventArgs e)
		{
			InvVC6CmdDefs defs;
			defs = FindSelectedProjectDefs();
			if (defs == null)
				return;

			string name;
			// Tries MyCommand1, MyCommand2 and so on until FindCommand finds no match; if 1 and 2
			// exist, i ends at 3, giving "MyCommand3" and the display name "My Command3".
			int i = 1;
			while(true)
			{
				name = "MyCommand"+i;
				if (defs.FindCommand(name) == null)
					break;
				i++;
			}
			InvVC6CmdDefinition cmd = new InvVC6CmdDefinition(defs);
			cmd.name = name;
			cmd.displayName = "My Command"+i;
			cmd.cmdState = InvVC6CmdDefinition.CommandState.New;
			defs.addinCommands.Add(cmd);
			System.Windows.Forms.ListViewItem item = AddInvCommand(cmd);
			CommandList.EnsureVisible(item.Index);
			CommandList.SelectedItems.Clear();
			// Clearing the selection first leaves only the new row selected.
			item.Selected = true;
		}

		/// <summary>
		/// Copies only the first selected row, and does nothing when nothing is selected or no
		/// project definitions match.
		/// </summary>
		private void CommandList_DuplicateInvCommand(object sender, System.EventArgs e)
		{
			InvVC6CmdDefs defs;
			defs = FindSelectedProjectDefs();
			if (defs == null || CommandList.SelectedItems.Count == 0)
				return;

			ListViewItem item = CommandList.SelectedItems[0];
			InvVC6CmdDefinition orgCmd = (InvVC6CmdDefinition)item.Tag;
			InvVC6CmdDefinition cmd = new InvVC6CmdDefinition(ref orgCmd);
			// The copy always uses the new mechanism, whatever the original's type, and is new.
			cmd.defType = InvVC6CmdDefs.CREATE_INV6_COMMAND_subitems;
			cmd.cmdState = InvVC6CmdDefinition.CommandState.New;

			// The suffix starts at 0, so copying "Open" gives "Open0", or "Open1" if "Open0" is
			// taken.
			int i = 0;
			while(true)
			{
				if (defs.FindCommand(orgCmd.name+i) == null)
				{
					cmd.name = orgCmd.name+i;
					break;
				}
				i++;
			}
			defs.addinCommands.Add(cmd);
			System.Windows.Forms.ListViewItem newItem = AddInvCommand(cmd);
			CommandList.EnsureVisible(newItem.Index);
			CommandList.SelectedItems.Clear();
			newItem.Selected = true;
		}

		/// <summary>
		/// Toggles each selected row between gray and its normal colour. Only the colour changes
		/// here, and SaveDataFromControl later turns it into the Deleted flag.
		/// </summary>
		private void CommandList_DelInvCommand(object sender, System.EventArgs e)
		{
			foreach(ListViewItem item in CommandList.SelectedItems)
			{
				if (item.BackColor != Color.FromArgb(224,224,224))
				{
					item.BackColor = Color.FromArgb(224,224,224);
				}
				else
				{
					// Undelete gives an old-style row its peach back.
					item.BackColor = (((InvVC6CmdDefinition)item.Tag).defType != InvVC6CmdDefs.CREATE_INV6_COMMAND_subitems) ? Color.FromArgb(253,202,175) : Color.White;
				}

			}
		}
		/// <summary>
		/// After a Yes answer, switches every selected command to the new definition type at once
		/// and marks it Modified, turning its row white.
		/// </summary>
		private void CommandList_ConvertInvCommand(object sender, System.EventArgs e)
		{

			string msg = "Warning: Commands mechanism in Inventor 5.x were not implemented\n"+
				"the same way thay are inplemented in Inventor 6.x and later.\n"+
				"Converting your AddIn commands to the new mechanism is possible\n"+
				"without any code change as long you did not use the 'Command' variable\n"+
				"in your code.\n\nIs it ok to proceed?\n"; 

			if (System.Windows.Forms.MessageBox.Show(msg,"Warning",
				System.Windows.Forms.MessageBoxButtons.YesNo,System.Windows.Forms.MessageBoxIcon.Warning) != System.Windows.Forms.DialogResult.Yes)
				return;

			foreach(ListViewItem item in CommandList.SelectedItems)
			{
				item.BackColor = Color.White;
				InvVC6CmdDefinition cmd = (InvVC6CmdDefinition)item.Tag;
				cmd.defType = InvVC6CmdDefs.CREATE_INV6_COMMAND_subitems;
				cmd.cmdState |= InvVC6CmdDefinition.CommandState.Modified;
			}
		}
		
		/// <summary>
		/// Sets the delete item's caption from the mix of deleted and live rows selected.
		/// </summary>
		private void CommandListContextMenu_Popup(object sender, System.EventArgs e)
		{
			bool undeletedItem = false, deletedItem = false;
			int nbInv5Cmds = 0;
			foreach( ListViewItem item in CommandList.SelectedItems)
			{
				if (item.BackColor == Color.FromArgb(224,224,224))
					deletedItem = true;
				else
					undeletedItem = true;
				InvVC6CmdDefinition cmd = (InvVC6CmdDefinition)item.Tag;
				if (cmd.defType != InvVC6CmdDefs.CREATE_INV6_COMMAND_subitems)
					nbInv5Cmds++;
			}

			if (deletedItem && undeletedItem)
				mnuItemDel.Text = "&Delete/Undelete";
			else if (deletedItem)
				mnuItemDel.Text = "&Undelete";
			else
				mnuItemDel.Text = "&Delete";

			// Convert is offered only when every selected row is old-style; with nothing selected
			// both counts are 0, so it stays enabled.
			mnuItemConvert.Enabled = ( nbInv5Cmds == CommandList.SelectedItems.Count );
		}
		/// <summary>
		/// Copies each row back into its command object and sets the matching state flags. It runs
		/// on every project switch, on double-click and on Ok. It also runs from the load path,
		/// while the list is still empty.
		/// </summary>
		protected void SaveDataFromControl()
		{
			foreach (ListViewItem item in CommandList.Items)
			{
				InvVC6CmdDefinition cmd = (InvVC6CmdDefinition)item.Tag;
				// A changed name is adopted only for New commands and then marked Renamed;
				// otherwise the row text is reset to the stored name.
				if (cmd.name != item.Text &&
					(cmd.cmdState & InvVC6CmdDefinition.CommandState.New) == InvVC6CmdDefinition.CommandState.New)
				{
					cmd.name = item.Text;
					cmd.cmdState |= InvVC6CmdDefinition.CommandState.Renamed;
				}
				else
				{
					item.Text = cmd.name;
				}

				if (cmd.displayName != item.SubItems[1].Text)
				{
					cmd.displayName = item.SubItems[1].Text;
					cmd.cmdState |= InvVC6CmdDefinition.CommandState.Modified;
				}
				// Any text other than the "True" value counts as disabled.
				bool isEnabled = item.SubItems[2].Text == enabledDef.colValues[1];
				if (cmd.bEnabled != isEnabled)
				{
					cmd.bEnabled = isEnabled;
					cmd.cmdState |= InvVC6CmdDefinition.CommandState.Modified;
				}
				if (cmd.tooltipSt != item.SubItems[3].Text)
				{
					cmd.tooltipSt = item.SubItems[3].Text;
					cmd.cmdState |= InvVC6CmdDefinition.CommandState.Modified;
				}
				if (cmd.desc != item.SubItems[4].Text)
				{
					cmd.desc = item.SubItems[4].Text;
					cmd.cmdState |= InvVC6CmdDefinition.CommandState.Modified;
				}

				// Gray means deleted, so restoring a row's colour with undelete clears the flag
				// again.
				if (item.BackColor == Color.FromArgb(224,224,224))
				{
					cmd.cmdState |= InvVC6CmdDefinition.CommandState.Deleted;
				}
				else
				{
					cmd.cmdState &= ~InvVC6CmdDefinition.CommandState.Deleted;
				}
			}
		}

		/// <summary>
		/// Matches the selected combo text against each project's name and returns the first match.
		/// Array elements that are not InvVC6Cmds are skipped, and null is returned when nothing
		/// matches.
		/// </summary>
		protected InvVC6CmdDefs FindSelectedProjectDefs()
		{
			IEnumerator lstprojectsDefs = projectsDefs.GetEnumerator();
			while(lstprojectsDefs.MoveNext())
			{
				if (lstprojectsDefs.Current is InvVC6Cmds)
				{
					InvVC6CmdDefs defs = ((InvVC6Cmds)lstprojectsDefs.Current).projectDefs;
					if (defs.projectName == (string)projectList.Items[projectList.SelectedIndex])
					{
						return defs;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Fills the combo with the name of each InvVC6Cmds project, then picks which one to show.
		/// </summary>
		private void InvVC6CmdsDlg_Load(object sender, System.EventArgs e)
		{
			IEnumerator lstprojectsDefs = projectsDefs.GetEnumerator();
			while(lstprojectsDefs.MoveNext())
			{
				if (lstprojectsDefs.Current is InvVC6Cmds)
				{
					InvVC6CmdDefs defs = ((InvVC6Cmds)lstprojectsDefs.Current).projectDefs;
					projectList.Items.Add(defs.projectName);
				}
			}
			if (projectList.Items.Count > 0)
			{
				projectList.SelectedIndex = 0;
			}
			// The combo only becomes selectable with two or more projects.
			bool bEnableProjectController = projectList.Items.Count >= 2;
			projectList.Enabled = bEnableProjectController;

			// The project of the active document takes the place of the alphabetically first entry
			// when its name is in the list.
			if (bEnableProjectController && devenv.ActiveDocument != null)
			{
				int id = projectList.FindStringExact(devenv.ActiveDocument.ProjectItem.ContainingProject.Name);
				if (id != -1)
				{
					projectList.SelectedIndex = id;
				}
			}
			// Setting SelectedIndex in code does not raise SelectionChangeCommitted, so the
			// handler is called directly to fill the list.
			projectList_SelectionChangeCommitted(this, null);
		}
		private void projectList_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			// Saving before clearing keeps the previous project's edits in its command objects.
			SaveDataFromControl();
			CommandList.Items.Clear();

			InvVC6CmdDefs defs;
			defs = FindSelectedProjectDefs();
			if (defs == null)
				return;

			IEnumerator cmds = defs.addinCommands.GetEnumerator();
			while( cmds.MoveNext() )
			{
				InvVC6CmdDefinition cmd = (InvVC6CmdDefinition)cmds.Current;
				AddInvCommand(cmd);
			}
		}
		/// <summary>
		/// Saves all rows, then closes with OK and records the first selected command; with no
		/// selection the dialog stays open.
		/// </summary>
		private void CommandList_DoubleClick(object sender, System.EventArgs e)
		{
			SaveDataFromControl();
			if (CommandList.SelectedItems.Count > 0)
			{
				ListViewItem item = CommandList.SelectedItems[0];
				cmdDblClick = (InvVC6CmdDefinition)item.Tag;
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}
		private void OkButtonCtrl_Click(object sender, System.EventArgs e)
		{
			SaveDataFromControl();
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Closes without calling SaveDataFromControl, so edits not yet synced by a project switch
		/// are dropped.
		/// </summary>
		private void CancelButtonCtrl_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
	}
}
