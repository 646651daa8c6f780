using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("$projectname$")]
[assembly: ComVisible(false)]
[assembly: Guid("$guid2$")]
[assembly: AssemblyVersion("1.0.0.0")]
