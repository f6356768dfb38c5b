/*
 * Holds one named selection set: the recorded top-level objects, grip (owner id, index) pairs,
 * selected sub-object components per object id, their combined count, and whether the row is an
 * active set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Commands.UI
{
    public class NamedSelectionSetItem
    {
        public List<KeyValuePair<Guid, int>> GripSet { get; set; }
        public bool Enabled { get; set; }
        public int Index { get; set; }
        public string Name { get; set; }
        public List<RhinoObject> Objects { get; set; }
        public int ObjectCount { get; set; }
        public List<KeyValuePair<Guid, ComponentIndex[]>> SubObjectComponentIndexArray { get; set; }
    }
}
