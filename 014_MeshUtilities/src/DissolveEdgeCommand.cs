/*
 * Removes the selected mesh edges. DissolveEdgeCommand gets manifold edges from the user, collects
 * each object's selected topology edge indices and passes them to an EdgeDissolver, whose result
 * replaces the object in the document. DissolveEdgeCommandSettings is a lazily created singleton
 * that keeps only the edge selection settings between runs.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;

namespace MeshUtilities
{
    class DissolveEdgeCommandSettings
    {
        private DissolveEdgeCommandSettings() { }

        static DissolveEdgeCommandSettings _instance;
        public static DissolveEdgeCommandSettings Instance 
        { 
            get 
            {
                if (_instance == null)
                    _instance = new DissolveEdgeCommandSettings();
                return _instance;
            }
        }

        public Utilities.GetMeshEdgesSettings GetMeshEdgesSettings
        {
            get { return _getMeshEdgesSettings; }
            set { _getMeshEdgesSettings = value; }
        }

        /// <summary>
        /// Edge selection starts outside loop mode.
        /// </summary>
        Utilities.GetMeshEdgesSettings _getMeshEdgesSettings = new Utilities.GetMeshEdgesSettings { EdgeLoopMode = false };
    }
    public class DissolveEdgeCommand : Rhino.Commands.Command
    {
        public DissolveEdgeCommand()
        {
            _instance = this;
        }

        static DissolveEdgeCommand _instance;
        public static DissolveEdgeCommand Instance
        {
            get { return _instance; }
        }

        public override string EnglishName { get {return MeshUtilitiesPlugIn.CommandNamePrefix + "DissolveEdge";} }

        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            // Stops with Cancel when ELBETOLicenseCheck.CheckLicense returns false.
            if (!ELBETOLicenseCheck.CheckLicense()){return Result.Cancel;}

            MeshSubObjectSelection meshSubObjectSelection = null;
            var parameters = new Utilities.GetMeshEdgesParameters();
            parameters.Prompt = "Select edges to dissolve";
            parameters.OnlyManifold = true;
            parameters.OnlyNaked = false;
            parameters.AllowPreSelection = true;
            parameters.GetMeshEdgesSettings = DissolveEdgeCommandSettings.Instance.GetMeshEdgesSettings;
            // Any result other than Object, such as Escape, cancels before any mesh is changed.
            var rc = Utilities.GetMeshEdges(doc, mode, ref meshSubObjectSelection, parameters);
            if (rc != Rhino.Input.GetResult.Object)
                return Rhino.Commands.Result.Cancel;
            var failures = 0;
            foreach (var keyValuePair in meshSubObjectSelection.ObjectComponenIndices)
            {
                var objectId = keyValuePair.Key;
                var componentIndices = keyValuePair.Value;
                var meshObject = doc.Objects.FindId(objectId) as Rhino.DocObjects.MeshObject;
                // Ids that are no longer mesh objects, or that have no mesh, are skipped without
                // being counted as failures.
                if (meshObject == null)
                    continue;
                var mesh = meshObject.MeshGeometry;
                if (mesh == null)
                    continue;
                // Only topology-edge components are passed on, each added through
                // Utilities.AddIfNotIncluded so an index is not listed twice.
                List<int> topEdgeIndices = new List<int>();
                foreach (var compId in componentIndices)
                {
                    if (compId.ComponentIndexType == Rhino.Geometry.ComponentIndexType.MeshTopologyEdge)
                        Utilities.AddIfNotIncluded(topEdgeIndices, compId.Index);
                }
                var dissolver = new EdgeDissolver(mesh, topEdgeIndices);
                string message;
                // When CheckInputs rejects the edges, its message is printed and the object counts
                // as a failure; a failed Run or a refused Replace is counted the same way.
                if( dissolver.CheckInputs(out message) )
                {
                    Rhino.Geometry.Mesh result;
                    if (dissolver.Run(out result))
                    {
                        if( !doc.Objects.Replace(objectId, result) )
                        {
                            RhinoApp.WriteLine("Failed to modify mesh object");
                            failures++;
                        }
                    }
                    else
                    {
                        RhinoApp.WriteLine("Dissolving failed");
                        failures++;
                    }
                }
                else
                {
                    RhinoApp.WriteLine(message);
                    failures++;
                }
            }

            // Failures are only reported; the command still returns Success after any selection.
            if (0 < failures)
                RhinoApp.WriteLine("Failed dissolving edges on {0} object(s)", failures);

            return Rhino.Commands.Result.Success;
        }
    }
}
