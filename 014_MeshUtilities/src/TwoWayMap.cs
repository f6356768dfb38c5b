/*
 * Keeps a many-to-many relation between integers in two dictionaries, one keyed by the in value
 * and one by the out value, each mapping to a list of partners. Every insertion updates both
 * sides, and MapOutToIn is the same insertion with its arguments swapped.
 */
using System.Collections.Generic;
using System.Linq;

namespace MeshUtilities
{
    internal class TwoWayMap
    {
        public TwoWayMap()
        {
            _inToOut = new Dictionary<int, List<int>>();
            _outToIn = new Dictionary<int, List<int>>();
        }

        public void MapInToOut(int valueIn, int valueOut)
        {
            List<int> outList;

            if (!_inToOut.TryGetValue(valueIn, out outList))
            {
                outList = new List<int>();
                _inToOut.Add(valueIn, outList);
            }
            Utilities.AddIfNotIncluded(outList, valueOut);

            List<int> inList;

            if (!_outToIn.TryGetValue(valueOut, out inList))
            {
                inList = new List<int>();
                _outToIn.Add(valueOut, inList);
            }
            Utilities.AddIfNotIncluded(inList, valueIn);
        }

        internal void MapInToOut(int valueIn, List<int> valuesOut)
        {
            foreach (var valueOut in valuesOut)
            {
                MapInToOut(valueIn, valueOut);
            }
        }

        public void MapOutToIn(int valueOut, int valueIn)
        {
            MapInToOut(valueIn, valueOut);
        }

        public int ValueOut(int valueIn)
        {
            // Gives the first out value recorded for valueIn; a missing key throws
            // KeyNotFoundException from the dictionary indexer.
            return _inToOut[valueIn].First(); // will throw if key doesn't exist
        }

        public List<int> ValuesOut(int valueIn)
        {
            List<int> valuesOut;
            // Returns the stored list itself, not a copy, so a caller that changes it changes the
            // map; an unknown or empty entry gives null.
            if (_inToOut.TryGetValue(valueIn, out valuesOut) && valuesOut.Count > 0)
                return valuesOut;
            return null;
        }

        Dictionary<int, List<int>> _inToOut;
        Dictionary<int, List<int>> _outToIn;

    }
}
