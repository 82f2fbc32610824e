using System;
using System.Collections;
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
                AppDomain domain = AppDomain.CurrentDomain;
                domain.AssemblyResolve += ResolveAssembly;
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AssemblyResolver()
        {
        }

        private static Hashtable loadedAssemblies = new Hashtable();
        private static bool isRegistered = false;
    }
}
