// Stand-in for Microsoft.VisualStudio.VCCodeModel, the IDE's C++ code model, which no package
// serves: only the interfaces and members the add-in calls. The IDE stand-in implements them.
using EnvDTE;

namespace Microsoft.VisualStudio.VCCodeModel
{
	public interface VCFileCodeModel
	{
		TextPoint StartPoint { get; }
		TextPoint EndPoint { get; }
	}

	public interface VCCodeClass
	{
		CodeElements Bases { get; }
		ProjectItem ProjectItem { get; }
	}

	public interface VCCodeModel
	{
		CodeElements Classes { get; }
	}
}
