// Stand-in for the maker's NanoMineral database (where the reference database lies): not the real product.
using System;
using System.IO;

namespace Fei.Applications.NanoMineral.Database
{
    public static class DataLocation
    {
        public const string ReferenceDbFileName = "mre.db";

        /// <summary>The local copy of the mineral reference database, in the user's application data.</summary>
        public static string GetReferenceDbFilePath()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NanoMineral");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, ReferenceDbFileName);
        }
    }
}
