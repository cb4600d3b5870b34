using System.Resources;

namespace Sto_Product_Report1
{
    // The plug-in's SQL, kept in SqlResources.resx beside this file.
    internal static class SqlResources
    {
        private static ResourceManager resources;

        /// <summary>
        /// Created on first call. The base name must match the embedded resx name, which is
        /// namespace plus class.
        /// </summary>
        internal static ResourceManager GetResourceManager() => resources ?? (resources = new ResourceManager(typeof(SqlResources).FullName, typeof(SqlResources).Assembly));
    }
}
