/*
 * Builds a flat mesh from a curve in one of three SurfaceModes: a fan around a center point
 * (CentricClosed), a strip between the curve and that center (Centric), or a strip between the
 * main and a secondary curve (BetweenCurves). Generate first sizes every target's buffer, then
 * samples SegmentCount+1 curve parameters, sends each vertex through the modifiers into the
 * buffers whose targets cover that row, and finally writes triangle indices and applies the
 * meshes. _surfaceInfo.IsMainSpline is set before each vertex so modifiers can tell the main row
 * from the inner one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Teldalix.SuperSplines.Meshes
{
    [ExecuteInEditMode]
    [RequireComponent(typeof (MeshFilter))]
    [AddComponentMenu("SuperSplines/Geometry Generation/Spline Surface")]
    public class SplineSurface : CurveMeshBase
    {
        public SurfaceMode SurfaceMode;
        public int SegmentCount = 24;
        public SurfaceCenter CenterMode = SurfaceCenter.ByPosition;
        public Vector3 CenterVertex = Vector3.zero;
        [FormerlySerializedAs("InnerCurve")]
        public Curve SecondaryCurve;
        public Transform CenterVertexTransform;
        /// <summary>
        /// FillStart and FillEnd lerp each curve point toward the center or secondary point: 0
        /// stays on the curve, 1 reaches the other side.
        /// </summary>
        public float FillStart;
        public float FillEnd = 1f;
        /// <summary>
        /// Added to the main parameter when sampling SecondaryCurve; wraps on a closed secondary
        /// curve and clamps otherwise.
        /// </summary>
        public float InnerParamOffset;
        public bool GenerateUVs = true;
        public bool GenerateColors = true;
        public bool GenerateTangents;

        /// <summary>
        /// Map the curve parameter to texture coordinates: by default U runs linearly 0 to 1 along
        /// the curve, V is 0 on the main row and 1 on the inner row.
        /// </summary>
        public AnimationCurve UMain = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
        public AnimationCurve VMain = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 0f, 0f, 0f));
        public AnimationCurve UInner = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
        public AnimationCurve VInner = new AnimationCurve(new Keyframe(0f, 1f, 0f, 0f), new Keyframe(1f, 1f, 0f, 0f));
        public Gradient ColorGradient = new Gradient
        {
            colorKeys = new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) },
            alphaKeys = new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) }
        };

        /// <summary>
        /// Scratch list refilled per row with the buffers whose targets include that row.
        /// </summary>
        private readonly List<BufferedMesh> _meshBuffers = new List<BufferedMesh>();

        /// <summary>
        /// Center point set by CacheValues and used by both Centric modes.
        /// </summary>
        private Vector3 _innerVertex;
        private readonly Modifiers.SurfaceGenerationInfo _surfaceInfo = new Modifiers.SurfaceGenerationInfo();

        protected override Modifiers.MeshGenerationInfo GenerationInfo
        {
            get { return _surfaceInfo; }
        }

        protected override void Generate()
        {
            base.Generate();
            SetupMeshBuffers();

            // A missing curve, fewer than one segment, or BetweenCurves without SecondaryCurve
            // clears the targets and stops.
            if (!Curve || SegmentCount < 1 ||
                (SurfaceMode == SurfaceMode.BetweenCurves && !SecondaryCurve))
            {
                ClearTargets();
                return;
            }

            CacheValues();

            if (SurfaceMode == SurfaceMode.CentricClosed)
            {
                _surfaceInfo.IsMainSpline = false;
                // The hub vertex is added first to every buffer so it sits at index 0, which the
                // fan triangles in GenerateFaces rely on.
                AddVertex(_innerVertex, Vector3.up, Vector2.one, 0f, Meshes);
            }

            // Runs through SegmentCount inclusive because N segments need N+1 vertex rows.
            for (var i = 0; i <= SegmentCount; i++)
            {
                _meshBuffers.Clear();
                for (var j = 0; j < MeshTargets.Count; j++)
                {
                    // A row goes to a target if it starts or ends one of its segments, e.g. Fixed
                    // with SegmentStart 2 and SegmentEnd 5 takes rows 2 to 5: four rows for the
                    // three segments GetSegmentCount reported.
                    if (MeshTargets[j].ContainsSegment(i) || MeshTargets[j].ContainsSegment(i - 1))
                        _meshBuffers.Add(Meshes[j]);
                }
                GenerateSegment(i, _meshBuffers);
            }
            GenerateFaces();

            for (var i = 0; i < Meshes.Count; i++)
            {
                // Tangents are built only with UVs, matching HasTangents in SetupMeshBuffers.
                if (GenerateTangents && GenerateUVs)
                    Meshes[i].GenerateTangents();
                Meshes[i].Apply();
            }
        }

        private void GenerateSegment(int segment, IList<BufferedMesh> bufferOut)
        {
            // Converts the row index to a curve parameter, e.g. row 6 of 24 gives 0.25.
            var param = Mathf.Clamp01((float) segment / SegmentCount);

            var curveVertex = Curve.transform.InverseTransformPoint(Curve.GetPosition(param));
            var curveUV = new Vector2(UMain.Evaluate(param), VMain.Evaluate(param));

            switch (SurfaceMode)
            {
                case SurfaceMode.CentricClosed:
                    var rimVertex = Vector3.Lerp(curveVertex, _innerVertex, FillStart);

                    // Normal is perpendicular to the radius toward the center and the local curve
                    // tangent, so its side depends on the curve's direction.
                    var rimNormal = Vector3.Cross(curveVertex - _innerVertex, Curve.transform.InverseTransformDirection(Curve.GetTangent(param))).normalized;

                    _surfaceInfo.IsMainSpline = true;
                    AddVertex(rimVertex, rimNormal, curveUV, param, bufferOut);
                    break;

                case SurfaceMode.Centric:
                    var startVertex = Vector3.Lerp(curveVertex, _innerVertex, FillStart);
                    var endVertex = Vector3.Lerp(curveVertex, _innerVertex, FillEnd);

                    var stripNormal = Vector3.Cross(curveVertex - _innerVertex, Curve.transform.InverseTransformDirection(Curve.GetTangent(param))).normalized;

                    var innerUV = new Vector2(UInner.Evaluate(param), VInner.Evaluate(param));

                    _surfaceInfo.IsMainSpline = true;
                    AddVertex(startVertex, stripNormal, curveUV, param, bufferOut);
                    _surfaceInfo.IsMainSpline = false;
                    AddVertex(endVertex, stripNormal, innerUV, param, bufferOut);

                    break;

                case SurfaceMode.BetweenCurves:
                    // E.g. param 0.9 with offset 0.2 becomes 0.1 on a closed secondary curve and 1
                    // on an open one.
                    var innerParam = param + InnerParamOffset;
                    innerParam = SecondaryCurve.IsClosed 
                        ? Mathf.Repeat(innerParam, 1f) 
                        : Mathf.Clamp01(innerParam);

                    var secondaryVertex = Curve.transform.InverseTransformPoint(SecondaryCurve.GetPosition(innerParam));

                    var mainVertex = Vector3.Lerp(curveVertex, secondaryVertex, FillStart);
                    // mainVertex must be computed before secondaryVertex is overwritten, since both
                    // lerp from the original secondary point.
                    secondaryVertex = Vector3.Lerp(curveVertex, secondaryVertex, FillEnd);

                    // Each row's normal crosses this across-strip direction with its own curve's
                    // tangent.
                    var across = mainVertex - secondaryVertex;
                    var mainTangent = Curve.transform.InverseTransformDirection(Curve.GetTangent(param));

                    var mainNormal = Vector3.Cross(across, mainTangent).normalized;

                    var secondaryTangent = Curve.transform.InverseTransformDirection(SecondaryCurve.GetTangent(innerParam));

                    var secondaryNormal = Vector3.Cross(across, secondaryTangent).normalized;

                    // Evaluated at param rather than innerParam, so InnerParamOffset does not
                    // shift the inner row's UVs.
                    var secondaryUV = new Vector2(UInner.Evaluate(param), VInner.Evaluate(param));

                    _surfaceInfo.IsMainSpline = true;
                    AddVertex(mainVertex, mainNormal, curveUV, param, bufferOut);
                    _surfaceInfo.IsMainSpline = false;
                    AddVertex(secondaryVertex, secondaryNormal, secondaryUV, param, bufferOut);

                    break;
            }
        }

        private void GenerateFaces()
        {
            for (var k = 0; k < Meshes.Count; k++)
            {
                var buffer = Meshes[k];

                switch (SurfaceMode)
                {
                    case SurfaceMode.CentricClosed:
                        // Fan triangles (0, i, i+1) join the hub to each consecutive rim pair,
                        // e.g. 5 vertices give 0-1-2, 0-2-3 and 0-3-4.
                        for (var i = 1; i < buffer.VertexCount - 1; i++)
                        {
                            var triangleIndex = buffer.CurrentTriangleIndex;
                            buffer.Triangles[triangleIndex] = 0;
                            buffer.Triangles[triangleIndex + 1] = i;
                            buffer.Triangles[triangleIndex + 2] = i + 1;
                            buffer.CurrentTriangleIndex += 3;
                        }
                        break;

                    case SurfaceMode.Centric:
                    case SurfaceMode.BetweenCurves:
                        // Vertices alternate main (even) and inner (odd); each pair of rows forms
                        // a quad of two triangles, e.g. rows 0-1 and 2-3 give 2-1-0 and 2-3-1.
                        for (var i = 0; i < buffer.VertexCount - 2; i += 2)
                        {
                            var triangleIndex = buffer.CurrentTriangleIndex;
                            buffer.Triangles[triangleIndex] = i + 2;
                            buffer.Triangles[triangleIndex + 1] = i + 1;
                            buffer.Triangles[triangleIndex + 2] = i;
                            buffer.Triangles[triangleIndex + 3] = i + 2;
                            buffer.Triangles[triangleIndex + 4] = i + 3;
                            buffer.Triangles[triangleIndex + 5] = i + 1;
                            buffer.CurrentTriangleIndex += 6;
                        }
                        break;

                }
            }
        }

        private void AddVertex(Vector3 vertex, Vector3 normal, Vector2 texCoord, float param, IList<BufferedMesh> bufferOut)
        {
            // Color is sampled from the gradient first; modifiers see it only when GenerateColors
            // is set.
            var color = (Color32) ColorGradient.Evaluate(param);

            PrepareModifiertsForNextVertex(param);

            ModifyVertex(ref vertex, param);
            ModifyNormal(ref normal, param);
            ModifyUV(ref texCoord, param);
            if(GenerateColors)
                ModifyColor(ref color, param);

            // The same modified vertex is written to every selected buffer, advancing each
            // buffer's write position.
            for (var i = 0; i < bufferOut.Count; i++)
            {
                if (GenerateUVs)
                    bufferOut[i].UV = texCoord;
                if (GenerateColors)
                    bufferOut[i].Color = color;
                bufferOut[i].Normal = normal;
                bufferOut[i].Vertex = vertex;
                bufferOut[i].NextVertex();
            }
        }

        private void SetupMeshBuffers()
        {
            for (var i = 0; i < MeshTargets.Count; i++)
            {
                var info = new MeshBuffer.GeometryInfo();

                var segments = MeshTargets[i].GetSegmentCount(SegmentCount);

                switch (SurfaceMode)
                {
                    case SurfaceMode.CentricClosed:
                        // Fan layout: the hub plus segments+1 rim vertices, and three indices per
                        // segment.
                        info.VertexCount = segments + 2;
                        info.TriangleCount = segments*3;
                        break;

                    default:
                        // Strip layout: two vertices per row over segments+1 rows, and six indices
                        // per quad.
                        info.VertexCount = (segments + 1) * 2;
                        info.TriangleCount = segments * 3 * 2;
                        break;
                }

                info.HasNormals = true;
                info.HasTexCoord = GenerateUVs;
                info.HasTangents = GenerateTangents && GenerateUVs;
                info.HasColors = GenerateColors;

                Meshes[i].Resize(info);
            }
        }

        private void CacheValues()
        {
            _innerVertex = CenterVertex;
            // When CenterMode is not ByPosition, CenterVertex is used as given; ByPosition derives
            // the center below.
            if (CenterMode != SurfaceCenter.ByPosition)
                return;

            if (!CenterVertexTransform)
            {
                _innerVertex = Vector3.zero;
                // Without a transform, averages five curve samples at parameters 0, 0.25, 0.5,
                // 0.75 and 1, then converts the result into the curve's local space.
                for (var i = 0; i < 5; i++)
                {
                    _innerVertex += Curve.GetPosition(i/4f)/5;
                }
                _innerVertex = Curve.transform.InverseTransformPoint(_innerVertex);
            }
            else
            {
                // Expressed in this object's local space.
                _innerVertex = transform.InverseTransformPoint(CenterVertexTransform.position);
            }
        }
    }
}
