// SampleVC7AddIn.cpp : the server of the sample VC7-style add-in, for the IDE stand-in
#include "StdAfx.h"
#include "SampleVC7AddIn.h"

INVENTOR_TOOLBAR_ENTRY_AUTO(SampleToolbar, "Sample Tools")
INVENTOR_TOOLBAR(PartToolbar, "Part Tools", kPartEnvironment)
INVENTOR_COMMAND(DrawCircle, "Draw Circle", "Draws a circle", kShapeEditCmdType)
INVENTOR_COMMAND_NOICONS(Inspect, "Inspect", "Inspects the part", kQueryOnlyCmdType)
INVENTOR_COMMAND_ENTRY_AUTO(Export, "Export", "Exports the part", kFileOperationsCmdType|kQueryOnlyCmdType)

HRESULT CSampleVC7AddIn::OnActivate ()
{
	return (S_OK) ;
}
