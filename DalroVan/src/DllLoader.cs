/*
 * Loads an assembly from a file path into the default load context, then looks up types by full
 * name and creates instances of them. LoadDll must succeed before GetType is called, since GetType
 * reads the stored assembly.
 */
using System.Reflection;
using DorreTia;

namespace DalroVan
{
    public class DllLoader
    {
        private Assembly? _assembly;

        public void LoadDll(string dllPath)
        {
            try
            {
                _assembly = System.Runtime.Loader.AssemblyLoadContext.Default.LoadFromAssemblyPath(dllPath);
                Logger.LogLine(LogLevel.Debug, $"[SKVM][WA][DllLoader][LoadDll] Successfully loaded DLL from {dllPath}");
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, $"[SKVM][WA][DllLoader][LoadDll] Failed to load DLL from {dllPath}: {ex.Message}");
                throw; // Re-throw the exception after logging it
            }
        }

        public Type GetType(string typeName)
        {
            var type = _assembly!.GetType(typeName);
            if (type == null)
            {
                // A missing type raises a plain Exception instead of returning null, so callers
                // need no null check.
                throw new Exception($"Class {typeName} not found in the DLL.");
            }
            return type!;
        }

        public object CreateInstance(Type type, params object[] args)
        {
            return Activator.CreateInstance(type, args)!;
        }
    }
}
