// Replaces ScanBoardConfig, a library of the larger program that this repository lacks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ScanBoardConfig
{
    /// <summary>
    /// A scan board model
    /// </summary>
    public class ScanBordInfo
    {
        public int ModuleID { get; set; }
        public string ScanBordName { get; set; }
    }

    /// <summary>
    /// Configuration files of the program
    /// </summary>
    public static class ConfiginfoFile
    {
        /// <summary>
        /// The folder that the program runs from, ending in a separator
        /// </summary>
        public static string ProgramDataPath
        {
            get { return AppContext.BaseDirectory; }
        }

        /// <summary>
        /// Reads the board list; null when the file can't be read
        /// </summary>
        public static void ReadScanBordInfoFromFile(string path, out List<ScanBordInfo> lists)
        {
            try
            {
                lists = XDocument.Load(path).Root.Elements("ScanBordInfo").Select(e => new ScanBordInfo()
                {
                    ModuleID = (int)e.Attribute("ModuleID"),
                    ScanBordName = (string)e.Attribute("ScanBordName")
                }).ToList();
            }
            catch (Exception)
            {
                lists = null;
            }
        }
    }
}
