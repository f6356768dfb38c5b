/*
 * Hidden test command: picks one SubD object, copies its geometry, raises the copy's first vertex
 * by 10 units along Z and puts the copy in place of the original document object.
 */
#pragma warning disable 1591

using System;

using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace MeshUtilities
{
    [CommandStyle(Style.Hidden)]
    public class TestMeshUtilitiesSubDCommand : Command
    {
        public TestMeshUtilitiesSubDCommand()
        {
            // Instance returns whichever object was constructed last.
            _instance = this;
        }

        private static TestMeshUtilitiesSubDCommand _instance;
        ///<summary>The only instance of the TestMeshUtilitiesSubDCommand command.</summary>
        public static TestMeshUtilitiesSubDCommand Instance => _instance;

        public override string EnglishName => "TestMeshUtilitiesSubDCommand";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            using (var go = new GetObject())
            {
                go.GeometryFilter = Rhino.DocObjects.ObjectType.SubD;
                // GetMultiple(1, 1) demands exactly one object; a cancel or any other result skips
                // straight to Success.
                if (Rhino.Input.GetResult.Object == go.GetMultiple(1, 1))
                {
                    if (Geometry.FromObject(go.Object(0).Object()) is SubDGeometry test)
                    {
                        // Working on a duplicate leaves the document's geometry untouched until
                        // Replace swaps the copy in.
                        if (test.Duplicate() is SubDGeometry sdtest)
                        {
                            var id = sdtest.SubD.Vertices.First.Id;
                            var vertex = sdtest.SubD.Vertices.Find(id);
                            var oldLocation = vertex.Location;
                            // A vertex at (1, 2, 3) moves to (1, 2, 13).
                            vertex.Location = oldLocation + 10 * Vector3d.ZAxis;
                            if (!doc.Objects.Replace(go.Object(0), sdtest.SubD))
                            {
                                // Only a failed Replace reports Failure.
                                return Rhino.Commands.Result.Failure;
                            }
                        }
                    }
                }
            }

            return Rhino.Commands.Result.Success;
        }
    }
}
