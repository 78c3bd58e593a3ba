// SampleAddIn.cpp : the server of the sample VC6-style add-in, for the IDE stand-in
// WIZARDS_ADDINNAME = SampleAddIn
#include "StdAfx.h"
#include "SampleAddIn.h"

BEGIN_INV_COMMAND_MAP(CSampleAddIn)
	//{{AFX_INV_CMDS_MAP(CSampleAddIn)
	INV_COMMAND(1, false, DrawBoxCmd)
	INV_COMMAND(2, false, MeasureCmd)
	INV_COMMAND(3, false, ExtrudeCmd)
	INV_COMMAND(4, false, FilletCmd)
	INV_COMMAND(5, false, ChamferCmd)
	//}}AFX_INV_CMDS_MAP
END_INV_COMMAND_MAP()

HRESULT CSampleAddIn::InitCommands ()
{
	//{{AFX_INV_INIT_CMDS(CSampleAddIn)
	CREATE_INV_COMMAND(L"DrawBox", 1, true, m_DrawBoxCmd, true, true, L"Draw a box", L"Draws a box on the sketch")
	CREATE_INV_COMMAND_SHORT(L"Measure", 2, false, m_MeasureCmd)
	CREATE_INV6_COMMAND(SampleAddIn, Extrude, 3, L"Extrude Profile", true, L"Extrude", L"Extrudes the selected profile")
	CREATE_INV8_COMMAND(SampleAddIn, Fillet, 4, L"Fillet Edges", true, L"Fillet", L"Fillets the selected edges", IDB_FILLET, HelpFillet)
	CREATE_INV9_COMMAND(SampleAddIn, Chamfer, 5, L"Chamfer Edges", false, L"Chamfer", L"Chamfers the selected edges", IDB_CHAMFER, HelpChamfer, PreChamfer, L"9", Version9)
	//}}AFX_INV_INIT_CMDS
	return (S_OK) ;
}

HRESULT CSampleAddIn::DeleteCommands ()
{
	//{{AFX_INV_DEL_CMDS(CSampleAddIn)
	DELETE_INV_COMMAND(m_DrawBoxCmd)
	DELETE_INV_COMMAND(m_MeasureCmd)
	DELETE_INV6_COMMAND(Extrude)
	DELETE_INV8_COMMAND(Fillet)
	DELETE_INV9_COMMAND(Chamfer)
	//}}AFX_INV_DEL_CMDS
	return (S_OK) ;
}

HRESULT CSampleAddIn::DrawBoxCmd ()
{
	return (S_OK) ;
}

HRESULT CSampleAddIn::MeasureCmd ()
{
	return (S_OK) ;
}

HRESULT CSampleAddIn::ExtrudeCmd ()
{
	return (S_OK) ;
}

HRESULT CSampleAddIn::FilletCmd ()
{
	return (S_OK) ;
}

HRESULT CSampleAddIn::ChamferCmd ()
{
	return (S_OK) ;
}
