/*
 * Holds retopology settings in one shared instance that is created the first time it is read. The
 * settings are a snap flag, an offset and the ids of the objects to pull to. SelectRetopoObjects
 * asks the user for surfaces, breps or meshes and rewrites the stored id list from the objects
 * picked.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System.Runtime.InteropServices;

namespace MeshUtilities
{
    class RetopoSettings
    {
        /// <summary>
        /// Created by the Instance getter on first access and then kept in this static field.
        /// </summary>
        static RetopoSettings _instance;

        RetopoSettings() { }

        public static RetopoSettings Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new RetopoSettings();
                }
                return _instance;
            }
        }

        bool _retopo_snap_enabled;
        public bool RetopoSnapEnabled
        {
            get { return _retopo_snap_enabled; }
            set { _retopo_snap_enabled = value; }
        }

        double _retopo_offset;
        public double RetopoOffset
        {
            get { return _retopo_offset; }
            set { _retopo_offset = value; }
        }

        List<Guid> _retopo_objects_ids = new List<Guid>();
        public List<Guid> RetopoObjectIds
        {
            get { return _retopo_objects_ids; }
            set { _retopo_objects_ids = value; }
        }

        /// <summary>
        /// Returns Success after replacing the stored ids when objects are picked, and Success with
        /// an emptied list when the user accepts nothing. Cancel returns Cancel, and any other
        /// result returns Failure with the ids untouched. deselect unselects each picked object
        /// afterwards.
        /// </summary>
        internal static Rhino.Commands.Result SelectRetopoObjects(RhinoDoc doc, RunMode mode, bool enablePreSelect = false, bool deselect = true)
        {
            using (GetObject go = new GetObject())
            {
                go.SetCommandPrompt("Select auto pull objects");
                go.EnablePreSelect(enablePreSelect, true);
                go.EnablePostSelect(true);
                go.DeselectAllBeforePostSelect = true;
                go.GeometryFilter = Rhino.DocObjects.ObjectType.Surface | Rhino.DocObjects.ObjectType.Brep | Rhino.DocObjects.ObjectType.Mesh;
                go.GroupSelect = true;
                go.AcceptNothing(true);
                // GetMultiple(0, 0) places no limit on how many objects may be picked.
                Rhino.Input.GetResult res = go.GetMultiple(0, 0);
                if (res == Rhino.Input.GetResult.Object)
                {
                    Instance.RetopoObjectIds.Clear();
                    foreach (ObjRef goObject in go.Objects())
                    {
                        // Picks that resolve to no object are skipped.
                        RhinoObject rhObject = goObject.Object();
                        if (rhObject != null)
                        {
                            Instance.RetopoObjectIds.Add(rhObject.Id);
                            if (deselect)
                                rhObject.Select(false, true);
                        }
                    }
                    return Rhino.Commands.Result.Success;
                }
                else if (res == Rhino.Input.GetResult.Cancel)
                    return Rhino.Commands.Result.Cancel;
                else if (res == Rhino.Input.GetResult.Nothing)
                {
                    Instance.RetopoObjectIds.Clear();
                    return Rhino.Commands.Result.Success;
                }
                
            }
            return Rhino.Commands.Result.Failure;
        }
    }
}
