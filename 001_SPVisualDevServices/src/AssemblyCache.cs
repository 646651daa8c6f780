/*
 * Installs assemblies into the global assembly cache and removes them from it, by calling the
 * native fusion cache interface through COM interop. Each public method gets a fresh cache object
 * from CreateAssemblyCache and calls one interface method. A failing HRESULT becomes a managed
 * exception, and no cache object is kept between calls.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SPVisualDev.Services
{
    /// <summary>
    /// Mirrors the native assembly-info layout field by field, and marshalling relies on this
    /// declaration order, so fields must not be reordered or retyped.
    /// </summary>
    internal struct ASSEMBLY_INFO
    {
        public int cbAssemblyInfo;
        public int assemblyFlags;
        public long assemblySizeInKB;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string currentAssemblyPath;
        public int cchBuf;
    }

    /// <summary>
    /// Members bind to native vtable slots in declaration order, so reordering or inserting one
    /// would call the wrong native function. PreserveSig hands back the raw HRESULT as the int
    /// result instead of throwing.
    /// </summary>
    [ComImport]
    [Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IAssemblyCache
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int UninstallAssembly(uint dwFlags, [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName, IntPtr pvReserved, out uint pulDisposition);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int QueryAssemblyInfo(uint dwFlags, [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName, ref ASSEMBLY_INFO assemblyInfo);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CreateAssemblyCacheItem(uint dwFlags, IntPtr pvReserved, out IntPtr ppAsmItem, [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CreateAssemblyScavenger(out object ppAsmScavenger);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int InstallAssembly(uint dwFlags, [MarshalAs(UnmanagedType.LPWStr)] string pszManifestFilePath, IntPtr pvReserved);
    }

    /// <summary>
    /// The global assembly cache, through fusion's IAssemblyCache.
    /// </summary>
    internal static class FusionInstall
    {
        /// <summary>
        /// Passed to InstallAssembly so that files already cached under the same identity are
        /// overwritten.
        /// </summary>
        private const uint IASSEMBLYCACHE_INSTALL_FLAG_FORCE_REFRESH = 2;
        private const uint IASSEMBLYCACHE_UNINSTALL_DISPOSITION_UNINSTALLED = 1;
        private const uint IASSEMBLYCACHE_UNINSTALL_DISPOSITION_ALREADY_UNINSTALLED = 3;

        [DllImport("fusion.dll")]
        private static extern int CreateAssemblyCache(out IAssemblyCache ppAsmCache, int reserved);

        public static void AddAssemblyToCache(string assemblyFilePath)
        {
            IAssemblyCache cache;
            Marshal.ThrowExceptionForHR(CreateAssemblyCache(out cache, 0));
            Marshal.ThrowExceptionForHR(cache.InstallAssembly(IASSEMBLYCACHE_INSTALL_FLAG_FORCE_REFRESH, assemblyFilePath, IntPtr.Zero));
        }

        public static void RemoveAssemblyFromCache(string assemblyDisplayName)
        {
            IAssemblyCache cache;
            uint disposition;
            Marshal.ThrowExceptionForHR(CreateAssemblyCache(out cache, 0));
            Marshal.ThrowExceptionForHR(cache.UninstallAssembly(0, assemblyDisplayName, IntPtr.Zero, out disposition));
            // A successful HRESULT alone is not enough, because the disposition may still report
            // that the assembly stayed in place. Only the two named dispositions count as success,
            // so a name that was already absent is accepted too.
            if (disposition != IASSEMBLYCACHE_UNINSTALL_DISPOSITION_UNINSTALLED && disposition != IASSEMBLYCACHE_UNINSTALL_DISPOSITION_ALREADY_UNINSTALLED)
                throw new Exception("Assembly '" + assemblyDisplayName + "' could not be removed from the global assembly cache (disposition " + disposition + ").");
        }
    }
}
