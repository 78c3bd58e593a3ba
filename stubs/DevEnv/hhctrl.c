/* Stand-in for hhctrl.ocx, the Windows HTML Help viewer, which does not exist here. HtmlHelp
   prints the file and the command it was asked to show and answers whether that file exists. */
#include <stdio.h>
#include <unistd.h>

int HtmlHelp(void *caller, const char *file, int command, int data)
{
	printf("HtmlHelp: %s (command %d)\n", file ? file : "", command);
	fflush(stdout);
	return file != NULL && access(file, F_OK) == 0;
}
