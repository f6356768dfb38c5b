/*
 * A plain XML-serializable shape of a version description. Version and StabilityLevel are
 * attributes, ChangeLog is an element, and each Files entry is an element carrying a URL and a
 * locale.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorriMex
{
    /// <summary>
    /// Data structure representation of a Product Version Description XML file (xml).
    /// </summary>
    [Serializable]
    public class VersionInfo
    {
        public VersionInfo() { }

        [XmlElement]
        public List<FileInfo> Files { get; set; }

        [XmlElement]
        public string ChangeLog { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public SolbeLor.StabilityLevel StabilityLevel { get; set; }
    }

    [Serializable]
    public class FileInfo
    {
        [XmlAttribute]
        public string URL { get; set; }

        [XmlAttribute]
        public string Locale { get; set; }
    }
}
