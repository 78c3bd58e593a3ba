/*
 * Holds one command definition taken from an add-in server source and turns it back into C++ text.
 * The Parse methods fill the fields from the capture ranges of a regular-expression match, and
 * each records the range count as defType. DeclareCommand, ImplementCommandMap,
 * ImplementCommandInit and ImplementCommandDel then switch on defType to pick the macro form to
 * emit, so a defType that equals none of the InvVC6CmdDefs constants yields an empty string.
 * cmdState tracks whether the definition needs rewriting.
 */
using System;
using EnvDTE;

namespace InvAddInWiz7
{
	/// <summary>
	/// Describes a single command definition read from an add-in server source file.
	/// </summary>
	public class InvVC6CmdDefinition
	{
		/// <summary>
		/// The values are separate bits. IsDirty treats any value other than Normal as a change.
		/// </summary>
		public enum CommandState
		{
			Normal	 = 0,
			New		 = 1,
			Modified = 2,
			Deleted  = 4,
			Renamed  = 8,
			Remapped = 16
		}
		/// <summary>
		/// Back reference to the owning collection; its project name is spliced into the Inv6, Inv8
		/// and Inv9 macro text.
		/// </summary>
		public InvVC6CmdDefs defsRef;
		/// <summary>
		/// Equals the number of capture ranges of the parsed match, and selects the macro form in
		/// every generator method.
		/// </summary>
		public int defType;
		public string name;
		public bool bInTools;
		public string varObj;
		public bool bVisible;
		public bool bEnabled;
		public string tooltipSt;
		public string desc;
		public string displayName;
		public string hIcon;
		public string cmdType;
		public string cmdDisplayType;
		public string internalName;
		public string clientID;
		public bool bTransaction;
		public CommandState cmdState;

		protected InvVC6CmdDefinition()
		{}

		/// <summary>
		/// A new definition defaults to the Inv6 form, with empty strings, all three flags true and
		/// no transaction.
		/// </summary>
		public InvVC6CmdDefinition( InvVC6CmdDefs defs )
		{
			this.defsRef = defs;
			this.defType = InvVC6CmdDefs.CREATE_INV6_COMMAND_subitems;
			this.name = this.varObj = this.tooltipSt = this.desc = this.displayName = this.hIcon = "";
			this.cmdType = this.cmdDisplayType = this.internalName = this.clientID = "";
			this.bInTools = this.bVisible = this.bEnabled = true;
			this.bTransaction = false;
			this.cmdState = CommandState.Normal;
		}

		/// <summary>
		/// Copies every field but resets cmdState to Normal, so the copy starts out clean whatever
		/// state the source had; the ref argument is only read.
		/// </summary>
		public InvVC6CmdDefinition( ref InvVC6CmdDefinition cmd )
		{
			this.defsRef	 = cmd.defsRef;
			this.defType	 = cmd.defType;
			this.name		 = cmd.name; 
			this.varObj		 = cmd.varObj;
			this.tooltipSt	 = cmd.tooltipSt;
			this.desc		 = cmd.desc;
			this.displayName = cmd.displayName;
			this.bInTools	 = cmd.bInTools;
			this.bVisible	 = cmd.bVisible;
			this.bEnabled	 = cmd.bEnabled;
			this.hIcon		 = cmd.hIcon;
			this.cmdType	 = cmd.cmdType;
			this.cmdDisplayType = cmd.cmdDisplayType;
			this.internalName = cmd.internalName;
			this.clientID	 = cmd.clientID;
			this.bTransaction	 = cmd.bTransaction;
			this.cmdState	 = CommandState.Normal;
		}

		public bool IsDirty() { return this.cmdState != CommandState.Normal; }

		/// <summary>
		/// Full form: the short fields first, then visibility, enabled state, tooltip and
		/// description from ranges 6 to 9. bool.Parse throws if a range does not hold true or false
		/// text.
		/// </summary>
		public void ParseCreateInvCommand( TextRanges txtRgs )
		{
			ParseCreateInvCommandShort( txtRgs );

			this.bVisible	 = bool.Parse( txtRgs.Item(6).StartPoint.GetText(txtRgs.Item(6).EndPoint) );
			this.bEnabled	 = bool.Parse( txtRgs.Item(7).StartPoint.GetText(txtRgs.Item(7).EndPoint) );
			this.tooltipSt	 = txtRgs.Item(8).StartPoint.GetText(txtRgs.Item(8).EndPoint);
			this.desc		 = txtRgs.Item(9).StartPoint.GetText(txtRgs.Item(9).EndPoint);
		}

		/// <summary>
		/// Name and display name both come from range 2, and range 3 is not read. Visible, enabled,
		/// tooltip and description keep their earlier values.
		/// </summary>
		public void ParseCreateInvCommandShort( TextRanges txtRgs )
		{
			this.defType	 = txtRgs.Count;
			this.displayName =
			this.name		 = txtRgs.Item(2).StartPoint.GetText(txtRgs.Item(2).EndPoint);
			this.bInTools	 = bool.Parse( txtRgs.Item(4).StartPoint.GetText(txtRgs.Item(4).EndPoint) );
			this.varObj		 = txtRgs.Item(5).StartPoint.GetText(txtRgs.Item(5).EndPoint);
		}

		/// <summary>
		/// Range 3 gives the internal name and range 5 the display name; ranges 1, 2 and 4 are
		/// ignored here. bInTools and varObj are left unchanged.
		/// </summary>
		public void ParseCreateInv6Command( TextRanges txtRgs )
		{
			this.defType	 = txtRgs.Count;
			this.name		 = txtRgs.Item(3).StartPoint.GetText(txtRgs.Item(3).EndPoint);
			this.displayName = txtRgs.Item(5).StartPoint.GetText(txtRgs.Item(5).EndPoint);
			this.bEnabled	 = bool.Parse( txtRgs.Item(6).StartPoint.GetText(txtRgs.Item(6).EndPoint) );
			this.tooltipSt	 = txtRgs.Item(7).StartPoint.GetText(txtRgs.Item(7).EndPoint);
			this.desc		 = txtRgs.Item(8).StartPoint.GetText(txtRgs.Item(8).EndPoint);
		}

		/// <summary>
		/// Runs the Inv6 parse first, then adds the icon and command type from ranges 9 and 10.
		/// </summary>
		public void ParseCreateInv8Command( TextRanges txtRgs )
		{
			ParseCreateInv6Command( txtRgs );

			this.hIcon		 = txtRgs.Item(9).StartPoint.GetText(txtRgs.Item(9).EndPoint);
			this.cmdType	 = txtRgs.Item(10).StartPoint.GetText(txtRgs.Item(10).EndPoint);
		}
		/// <summary>
		/// Expects 13 ranges; builds on the Inv8 parser and adds display type, internal name and
		/// client id from 11, 12 and 13.
		/// </summary>
		public void ParseCreateInv9Command( TextRanges txtRgs )
		{
			ParseCreateInv8Command( txtRgs );

			this.cmdDisplayType	 = txtRgs.Item(11).StartPoint.GetText(txtRgs.Item(11).EndPoint);
			this.internalName	 = txtRgs.Item(12).StartPoint.GetText(txtRgs.Item(12).EndPoint);
			this.clientID		 = txtRgs.Item(13).StartPoint.GetText(txtRgs.Item(13).EndPoint);
		}
		/// <summary>
		/// Builds the class member declarations. For a name Open in the plain form this emits
		/// "CComPtr&lt;Command&gt; m_OpenCmd ;" and "HRESULT OpenCmd () ;". With project Foo in the
		/// Inv9 form, the handler line reads "CComObject&lt;CFooCommandHandler&gt; *m_OpenHdlr ;".
		/// </summary>
		public string DeclareCommand()
		{
			string cppStr = "";
	
			switch( this.defType )
			{
				case InvVC6CmdDefs.CREATE_INV_COMMAND_SHORT_subitems:
				case InvVC6CmdDefs.CREATE_INV_COMMAND_subitems:
					cppStr += "	CComPtr<Command> m_" + this.name + "Cmd ;\n";
					cppStr += "	HRESULT " + this.name + "Cmd () ;\n";
					break;
				case InvVC6CmdDefs.CREATE_INV6_COMMAND_subitems:
				case InvVC6CmdDefs.CREATE_INV8_COMMAND_subitems:
					cppStr += "	CComObject<C" + defsRef.project.Name + "CommandHandler> *m_" + this.name + "Hdlr ;\n";
					cppStr += "	CComPtr<ButtonDefinitionHandlerObject> m_" + this.name + "Cmd ;\n";
					cppStr += "	HRESULT " + this.name + "Cmd () ;\n";
					break;
				case InvVC6CmdDefs.CREATE_INV9_COMMAND_subitems:
					cppStr += "	CComObject<C" + defsRef.project.Name + "CommandHandler> *m_" + this.name + "Hdlr ;\n";
					cppStr += "	CComPtr<ButtonDefinitionObject> m_" + this.name + "Cmd ;\n";
					cppStr += "	HRESULT " + this.name + "Cmd () ;\n";
					break;
			}

			return cppStr;
		}
		/// <summary>
		/// Every known form emits the same map entry. bool.ToString gives True or False, so it is
		/// lowered for C++; id 3, no transaction and name Open give "INV_COMMAND(3, false,
		/// OpenCmd)".
		/// </summary>
		public string ImplementCommandMap( int id )
		{
			string cppStr = "";
			switch( this.defType )
			{
				case InvVC6CmdDefs.CREATE_INV_COMMAND_SHORT_subitems:
				case InvVC6CmdDefs.CREATE_INV6_COMMAND_subitems:
				case InvVC6CmdDefs.CREATE_INV_COMMAND_subitems:
				case InvVC6CmdDefs.CREATE_INV8_COMMAND_subitems:
				case InvVC6CmdDefs.CREATE_INV9_COMMAND_subitems:
				{
					cppStr += "	INV_COMMAND(" + id.ToString() + ", " + this.bTransaction.ToString().ToLower() + ", " + this.name + "Cmd)\n";
					break;
				}
			}

			return cppStr;
		}
		/// <summary>
		/// Emits the creation macro for the definition's form, with id as its numeric argument.
		/// Text fields are placed between L" quotes as they stand. hIcon, cmdType, cmdDisplayType
		/// and clientID are written without quotes, as C++ expressions.
		/// </summary>
		public string ImplementCommandInit( int id )
		{
			string cppStr = "";
			switch( this.defType )
			{
				case InvVC6CmdDefs.CREATE_INV_COMMAND_SHORT_subitems:

					cppStr += "	CREATE_INV_COMMAND_SHORT(L\"" + name + "\", " + id.ToString() 
						+ ", " + this.bInTools.ToString().ToLower() + ", m_" + this.name + "Cmd)\n";
					break;
				case InvVC6CmdDefs.CREATE_INV_COMMAND_subitems:
					cppStr += "	CREATE_INV_COMMAND(L\"" + name + "\", " + id.ToString() + ", " + this.bInTools.ToString().ToLower()
						+ ", m_" + name + "Cmd, " + this.bVisible.ToString().ToLower() + ", " + this.bEnabled.ToString().ToLower()
						+ ", L\"" + this.tooltipSt + "\", L\"" + this.desc + "\")\n";
					break;
				case InvVC6CmdDefs.CREATE_INV6_COMMAND_subitems:
					cppStr += "	CREATE_INV6_COMMAND(" + defsRef.project.Name + ", " + this.name + ", " + id.ToString() 
						+ ", L\"" + this.displayName + "\", " + this.bEnabled.ToString().ToLower()
						+ ", L\"" + this.tooltipSt + "\", L\"" + this.desc + "\")\n";
					break;
				case InvVC6CmdDefs.CREATE_INV8_COMMAND_subitems:
					cppStr += "	CREATE_INV8_COMMAND(" + defsRef.project.Name + ", " + this.name + ", " + id.ToString() 
						+ ", L\"" + this.displayName + "\", " + this.bEnabled.ToString().ToLower()
						+ ", L\"" + this.tooltipSt + "\", L\"" + this.desc + "\", " + this.hIcon + ", " + this.cmdType + ")\n";
					break;
				case InvVC6CmdDefs.CREATE_INV9_COMMAND_subitems:
					cppStr += "	CREATE_INV9_COMMAND(" + defsRef.project.Name + ", " + this.name + ", " + id.ToString() 
						+ ", L\"" + this.displayName + "\", " + this.bEnabled.ToString().ToLower()
						+ ", L\"" + this.tooltipSt + "\", L\"" + this.desc + "\", " + this.hIcon + ", " + this.cmdType
						+ ", " + this.cmdDisplayType + ", L\"" + this.internalName + "\", " + this.clientID + ")\n";
					break;
			}

			return cppStr;
		}

		/// <summary>
		/// The short and full forms delete through the m_&lt;name&gt;Cmd member. The Inv6, Inv8 and
		/// Inv9 forms pass only the bare name to their macro.
		/// </summary>
		public string ImplementCommandDel()
		{
			string cppStr = "";
			switch( this.defType )
			{
				case InvVC6CmdDefs.CREATE_INV_COMMAND_SHORT_subitems:
				case InvVC6CmdDefs.CREATE_INV_COMMAND_subitems:
					cppStr += "	DELETE_INV_COMMAND(m_" + name + "Cmd)\n";
					break;
				case InvVC6CmdDefs.CREATE_INV6_COMMAND_subitems:
					cppStr += "	DELETE_INV6_COMMAND(" + name + ")\n";
					break;
				case InvVC6CmdDefs.CREATE_INV8_COMMAND_subitems:
					cppStr += "	DELETE_INV8_COMMAND(" + name + ")\n";
					break;
				case InvVC6CmdDefs.CREATE_INV9_COMMAND_subitems:
					cppStr += "	DELETE_INV9_COMMAND(" + name + ")\n";
					break;
			}

			return cppStr;
		}
	}
}
