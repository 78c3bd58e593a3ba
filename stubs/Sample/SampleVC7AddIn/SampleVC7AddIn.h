// SampleVC7AddIn.h : the server of the sample VC7-style add-in, for the IDE stand-in
#pragma once

class CSampleVC7AddIn : public CComObjectRootEx<CComMultiThreadModel>,
	public CApplicationAddInServerImpl<CSampleVC7AddIn>
{
public:
	HRESULT OnActivate () ;
} ;
