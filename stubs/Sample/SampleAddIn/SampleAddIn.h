// SampleAddIn.h : the server of the sample VC6-style add-in, for the IDE stand-in
#pragma once

class CSampleAddInCommandHandler ;

class CSampleAddIn : public CComObjectRootEx<CComSingleThreadModel>,
	public CComCoClass<CSampleAddIn, &CLSID_SampleAddIn>,
	public IRxApplicationAddInServer
{
public:
	HRESULT InitCommands () ;
	HRESULT DeleteCommands () ;

protected:
	//{{AFX_INV_CMDS_DECL(CSampleAddIn)
	CComPtr<Command> m_DrawBoxCmd ;
	HRESULT DrawBoxCmd () ;
	CComPtr<Command> m_MeasureCmd ;
	HRESULT MeasureCmd () ;
	CComObject<CSampleAddInCommandHandler> *m_ExtrudeHdlr ;
	CComPtr<ButtonDefinitionHandlerObject> m_ExtrudeCmd ;
	HRESULT ExtrudeCmd () ;
	CComObject<CSampleAddInCommandHandler> *m_FilletHdlr ;
	CComPtr<ButtonDefinitionHandlerObject> m_FilletCmd ;
	HRESULT FilletCmd () ;
	CComObject<CSampleAddInCommandHandler> *m_ChamferHdlr ;
	CComPtr<ButtonDefinitionObject> m_ChamferCmd ;
	HRESULT ChamferCmd () ;
	//}}AFX_INV_CMDS_DECL
} ;
