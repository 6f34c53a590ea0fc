using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;

namespace SeamlessKVM.Tests;

/// <summary>
/// WinForms is not on Linux. The KVM interfaces name its Keys and MouseButtons in their signatures,
/// so an in-memory System.Windows.Forms with just those enums is handed to the runtime when the real
/// one can't be found; no WinForms behaviour is run.
/// </summary>
static class WinFormsTypes
{
    [ModuleInitializer]
    internal static void Register()
    {
        AssemblyLoadContext.Default.Resolving += (context, name) =>
        {
            if (name.Name != "System.Windows.Forms") return null;
            var assembly = new PersistedAssemblyBuilder(new AssemblyName("System.Windows.Forms") { Version = name.Version }, typeof(object).Assembly);
            var module = assembly.DefineDynamicModule("System.Windows.Forms");
            foreach (var type in new[] { "Keys", "MouseButtons" })
                module.DefineEnum("System.Windows.Forms." + type, TypeAttributes.Public, typeof(int)).CreateType();
            foreach (var type in new[] { "IDataObject" })
                module.DefineType("System.Windows.Forms." + type, TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract).CreateType();
            foreach (var type in new[] { "Form" })
                module.DefineType("System.Windows.Forms." + type, TypeAttributes.Public).CreateType();
            var image = new MemoryStream();
            assembly.Save(image);
            image.Position = 0;
            return context.LoadFromStream(image);
        };
    }
}
