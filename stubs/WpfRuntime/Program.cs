// Stand-in for the Windows desktop runtime (WPF) on Linux (see WpfRuntime.csproj): writes IL-only
// copies of ReadyToRun assemblies; args are the source folder, the target folder and the assembly
// names. Module initializers are dropped: PresentationCore's loads the native DirectWriteForwarder,
// and no WPF code that needs it runs here.
using Mono.Cecil;

var resolver = new DefaultAssemblyResolver();
resolver.AddSearchDirectory(args[0]);
Directory.CreateDirectory(args[1]);
foreach (string name in args.Skip(2))
{
    using var module = ModuleDefinition.ReadModule(Path.Combine(args[0], name + ".dll"),
        new ReaderParameters { AssemblyResolver = resolver });
    module.Attributes = ModuleAttributes.ILOnly;
    module.Architecture = TargetArchitecture.I386;
    var initializer = module.GetType("<Module>").Methods.FirstOrDefault(m => m.IsConstructor && m.IsStatic);
    if (initializer != null)
    {
        module.GetType("<Module>").Methods.Remove(initializer);
    }
    module.Write(Path.Combine(args[1], name + ".dll"));
}
