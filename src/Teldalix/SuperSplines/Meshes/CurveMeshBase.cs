using System.Collections.Generic;
using Teldalix.SuperSplines.Meshes.Modifiers;
using UnityEngine;

namespace Teldalix.SuperSplines.Meshes
{
    /// <summary>
    /// Base of the curve geometry that builds meshes: one BufferedMesh per MeshTarget, and the enabled
    /// MeshModifiers of this object applied to every vertex. Without targets, the mesh goes to this object's
    /// MeshFilter.
    /// </summary>
    public abstract class CurveMeshBase : CurveGeometry
    {
        public List<MeshTarget> MeshTargets = new List<MeshTarget>();

        /// <summary>
        /// Filled by the MeshModifiers themselves when they are enabled.
        /// </summary>
        public List<MeshModifier> Modifiers { get; } = new List<MeshModifier>();

        protected List<BufferedMesh> Meshes { get; } = new List<BufferedMesh>();

        protected abstract MeshGenerationInfo GenerationInfo { get; }

        /// <summary>
        /// Pairs each target with its mesh and hands the generation info to the modifiers; derived classes
        /// then fill the meshes.
        /// </summary>
        protected override void Generate()
        {
            if (MeshTargets.Count == 0)
                MeshTargets.Add(new MeshTarget { MeshFilter = GetComponent<MeshFilter>() });
            while (Meshes.Count < MeshTargets.Count)
                Meshes.Add(new BufferedMesh());
            Meshes.RemoveRange(MeshTargets.Count, Meshes.Count - MeshTargets.Count);
            for (var i = 0; i < MeshTargets.Count; i++)
                MeshTargets[i].SetBuffer(Meshes[i]);
            foreach (var modifier in Modifiers)
                modifier.MeshGenerationInfo = GenerationInfo;
        }

        protected void ClearTargets()
        {
            foreach (var mesh in Meshes)
                mesh.Mesh.Clear();
        }

        protected void PrepareModifiertsForNextVertex(float param)
        {
            foreach (var modifier in Modifiers)
                modifier.PrepareForNextVertex(this, param);
        }

        protected void ModifyVertex(ref Vector3 vertex, float param)
        {
            foreach (var modifier in Modifiers)
                vertex = modifier.ModifyVertex(this, vertex, param);
        }

        protected void ModifyNormal(ref Vector3 normal, float param)
        {
            foreach (var modifier in Modifiers)
                normal = modifier.ModifyNormal(this, normal, param);
        }

        protected void ModifyUV(ref Vector2 uv, float param)
        {
            foreach (var modifier in Modifiers)
                uv = modifier.ModifyUV(this, uv, param);
        }

        protected void ModifyColor(ref Color32 color, float param)
        {
            foreach (var modifier in Modifiers)
                color = modifier.ModifyColor(this, color, param);
        }
    }
}
