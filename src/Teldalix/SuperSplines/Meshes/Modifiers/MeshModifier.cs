/*
 * Base component for per-vertex adjustments applied by a CurveMeshBase on the same GameObject.
 * Enabling registers the modifier in that component's Modifiers list, disabling removes it, and
 * editing inspector values asks the mesh to UpdateGeometry. Each Modify method returns its input
 * unchanged by default, so a subclass overrides only the channels it alters.
 */
using UnityEngine;

namespace Teldalix.SuperSplines.Meshes.Modifiers
{
    /// <summary>
    /// Base class for MeshModifiers.
    /// </summary>
    [ExecuteInEditMode]
    public abstract class MeshModifier : MonoBehaviour
    {
        public MeshGenerationInfo MeshGenerationInfo { get; internal set; }

        protected virtual void OnEnable()
        {
            var curveMesh = GetComponent<CurveMeshBase>();
            // The Contains check keeps the modifier from being listed twice when OnEnable runs
            // again.
            if (curveMesh && !curveMesh.Modifiers.Contains(this))
                curveMesh.Modifiers.Add(this);
        }

        protected virtual void OnDisable()
        {
            var curveMesh = GetComponent<CurveMeshBase>();
            if(curveMesh)
                curveMesh.Modifiers.Remove(this);
        }

        protected virtual void OnValidate()
        {
            var curveMesh = GetComponent<CurveMeshBase>();
            if(curveMesh)
                curveMesh.UpdateGeometry();
        }

        /// <summary>
        /// Hook for a vertex about to be modified at splineParam; the default does nothing.
        /// </summary>
        public virtual void PrepareForNextVertex(CurveMeshBase curveMesh, float splineParam)
        {
        }

        public virtual Vector3 ModifyVertex(CurveMeshBase curveMesh, Vector3 vertex, float splineParam)
        {
            return vertex;
        }

        public virtual Vector2 ModifyUV(CurveMeshBase curveMesh, Vector2 uvCoord, float splineParam)
        {
            return uvCoord;
        }

        public virtual Vector3 ModifyNormal(CurveMeshBase curveMesh, Vector3 normal, float splineParam)
        {
            return normal;
        }

        public virtual Vector4 ModifyTangent(CurveMeshBase curveMesh, Vector4 tangent, float splineParam)
        {
            return tangent;
        }

        public virtual Color32 ModifyColor(CurveMeshBase curveMesh, Color32 color, float splineParam)
        {
            return color;
        }
    }
}
