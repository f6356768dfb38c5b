/*
 * Pairs an update URL with a stability level; the parameterless constructor lets XML serialization
 * create instances.
 */
using System;
using System.Xml.Serialization;

namespace DorriMex
{
    [Serializable]
    public class UpdateLocation
    {
        public string Url { get; set; }

        public SolbeLor.StabilityLevel StabilityLevel { get; set; }

        public UpdateLocation() { }

        public UpdateLocation(string url, SolbeLor.StabilityLevel stabilityLevel)
        {
            Url = url;
            StabilityLevel = stabilityLevel;
        }
    }
}
