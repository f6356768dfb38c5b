/*
 * Holds the items that the hidden-line computation works on: plain geometry, text dots and
 * annotations. Each holder pairs its item with a layer index and a transform. Every property has a
 * private setter and is set only in a constructor, so the values cannot change after creation. The
 * shorter dot and annotation constructors default the transform to identity, and annotations also
 * carry a normal vector.
 */
using System;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Commands.Commands.Make2DCommand
{
    /// <summary>
    /// Pairs a piece of geometry with its transform, its object id and its layer index. Nothing is
    /// copied, and the transform is never applied here.
    /// </summary>
    internal class HldObject
    {
        public GeometryBase Geom { get; private set; }
        public Transform Xform { get; private set; }
        public Guid Id { get; private set; }
        public uint LayerIndex { get; private set; }

        public HldObject(GeometryBase geometry, Transform xform, Guid id, uint layerIndex)
        {
            Geom = geometry;
            Xform = xform;
            Id = id;
            LayerIndex = layerIndex;
        }
    }

    /// <summary>
    /// Pairs a text dot with its layer index and a transform, which is identity when none is given.
    /// </summary>
    internal class HldDot
    {
        public TextDotObject Dot { get; private set; }
        public uint LayerIndex { get; private set; }
        public Transform Xform { get; private set; }

        public HldDot(TextDotObject dot, uint layerIndex)
            : this(dot, layerIndex, Transform.Identity)
        {
        }

        public HldDot(TextDotObject dot, uint layerIndex, Transform xform)
        {
            Dot = dot;
            LayerIndex = layerIndex;
            Xform = xform;
        }
    }

    /// <summary>
    /// Pairs an annotation with its layer index, a normal vector and a transform, which is identity
    /// when none is given.
    /// </summary>
    internal class HldAnnotation
    {
        public AnnotationObjectBase Annotation { get; private set; }
        public uint LayerIndex { get; private set; }
        public Vector3d Normal { get; private set; }
        public Transform Xform { get; private set; }

        public HldAnnotation(AnnotationObjectBase annotation, uint layerIndex, Vector3d normal)
            : this(annotation, layerIndex, normal, Transform.Identity)
        {
        }

        public HldAnnotation(AnnotationObjectBase annotation, uint layerIndex, Vector3d normal, Transform xform)
        {
            Annotation = annotation;
            LayerIndex = layerIndex;
            Normal = normal;
            Xform = xform;
        }
    }
}
