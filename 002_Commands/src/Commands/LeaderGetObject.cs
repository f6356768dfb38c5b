/*
 * GetObject that accepts only leader annotations: the object must be a LeaderObject and its
 * geometry a Leader.
 */
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Input.Custom;
using Rhino.Geometry;
 
 namespace Commands.Commands
 {
     class LeaderGetObject : GetObject
     {
         public override bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
         {
             // NOTE: see the GetObject.CustomGeometryFilter virtual function documentation.
 
             LeaderObject lobj = rhObject as LeaderObject;
             Leader ld = geometry as Leader;
 
             // Anything else is rejected before the base filter runs.
             if (lobj == null || ld == null)
                 return false;
 
             return base.CustomGeometryFilter(rhObject, geometry, componentIndex);
         }
     }
 }
