// Stand-in for WPF's PresentationFramework, which Mono does not have: only the types that the plug-in's
// types derive from or hold in fields, with no members, so that reflection over the plug-in's types (Entity Framework
// scans them) works under Mono. Any use of WPF still fails, as WPF does not run here.
namespace System.Windows
{
    public class Window
    {
    }

    public class Application
    {
    }

    public delegate void StartupEventHandler(object sender, EventArgs e);
}
