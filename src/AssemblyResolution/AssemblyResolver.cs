using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace AssemblyResolution
{
    internal partial class AssemblyResolver
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RegisterResolveHandler()
        {
            // The flag keeps the handler from being attached twice, which would run
            // ResolveAssembly twice for each failed lookup.
            if (!isRegistered)
            {
                isRegistered = true;
                AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetShortAssemblyName(string fullName)
        {
            string name = fullName.Trim();
            int commaIndex = name.IndexOf(',');
            if (commaIndex >= 0)
            {
                name = name.Substring(0, commaIndex);
            }
            return name;
        }

        /// <summary>
        /// Answers a failed lookup by short name: from the assemblies already found, else from those
        /// loaded in the AppDomain (so another version of a loaded assembly gets the loaded one), else
        /// from the dll of that name beside the plug-in. Returns null when none is found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
        {
            string name = GetShortAssemblyName(args.Name);
            Assembly assembly = (Assembly) loadedAssemblies[name];
            if (assembly == null)
            {
                foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (string.Equals(loaded.GetName().Name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        assembly = loaded;
                    }
                }
            }
            if (assembly == null)
            {
                string path = Path.Combine(Path.GetDirectoryName(typeof(AssemblyResolver).Assembly.Location), name + ".dll");
                if (File.Exists(path))
                {
                    assembly = Assembly.LoadFrom(path);
                }
            }
            if (assembly != null)
            {
                loadedAssemblies[name] = assembly;
            }
            return assembly;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AssemblyResolver()
        {
        }

        private static Hashtable loadedAssemblies = new Hashtable();
        private static bool isRegistered = false;
    }
}
