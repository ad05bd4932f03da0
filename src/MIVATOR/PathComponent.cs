using System;
using System.Collections.Generic;
using Teldalix.SuperSplines;
using Teldalix.SuperSplines.DistanceMinimization;
using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// Follows the rider along the track: the level's splines, listed in riding order, each starting where the
    /// one before ends. GameplayPhysics asks once per physics step for the pose on the path nearest the rider;
    /// the path's speeds, lean radius, align mode and progress all refer to the last pose found.
    /// </summary>
    public class PathComponent : UnitySingleton<PathComponent>
    {
        /// <summary>
        /// A stretch of one spline, from start to end parameter, where the rider's frame is left free.
        /// </summary>
        [Serializable]
        public class AlignSection
        {
            public Spline spline;
            public float start;
            public float end;
        }

        public List<Spline> splines = new List<Spline>();
        public List<AlignSection> specialAlignSections = new List<AlignSection>();

        public bool specialPathAlignMode { get; private set; }
        public bool specialPathAlignModePrevious { get; private set; }

        private readonly HeuristicPointDistanceMinimizer minimizer = new HeuristicPointDistanceMinimizer();
        private float[] courseStarts;
        private float courseLength;
        private bool tracking;
        private bool wheelsOnGround = true;
        private float firstRunTime = -1f;
        private int active;
        private float parameter;
        private Vector3 position;
        private Quaternion pathRotation = Quaternion.identity;
        private Vector3 velocity;
        private Vector3 pathRotationOffset;
        private float leanRadius;
        private Vector3 leanRadiusCenter;

        protected override void Init()
        {
            Persist = false;
            SetParameterRanges();
        }

        /// <summary>
        /// Lays the splines end to end into one course, in list order, and makes the next search global.
        /// </summary>
        public void SetParameterRanges()
        {
            courseStarts = new float[splines.Count];
            courseLength = 0f;
            for (int i = 0; i < splines.Count; i++)
            {
                courseStarts[i] = courseLength;
                courseLength += splines[i].Length;
            }
            tracking = false;
        }

        /// <summary>
        /// The pose on the path nearest the target. A searchDiameter of 0 (and the first search) looks along
        /// every spline; otherwise the search stays within searchDiameter/2, plus the target's distance from
        /// the last path point, of that point along the course, and on the same spline while airborne. The
        /// position is the target with its sideways offset from the path removed, so height and jumps are
        /// kept; the rotation is the path's, turned by yawOffsetDeg about its up axis.
        /// </summary>
        public void GetNearestTransformOnPath(float searchDiameter, GameObject target, float yawOffsetDeg, out Vector3 position, out Quaternion rotation, out Vector3 eulerRotation)
        {
            Vector3 point = target.transform.position;
            bool global = !tracking || Mathf.Approximately(searchDiameter, 0f);
            float along = courseStarts[active] + parameter * splines[active].Length;
            float reach = searchDiameter / 2f + Vector3.Distance(point, splines[active].GetPosition(parameter));
            float bestDistance = float.PositiveInfinity;
            int best = active;
            float bestParameter = parameter;

            for (int i = 0; i < splines.Count; i++)
            {
                float length = splines[i].Length;
                float from = 0f, to = 1f;
                if (!global)
                {
                    if (i != active && !wheelsOnGround) continue;
                    from = Mathf.Clamp01((along - reach - courseStarts[i]) / length);
                    to = Mathf.Clamp01((along + reach - courseStarts[i]) / length);
                    if (to <= from) continue;
                }
                minimizer.MetricStartSamples = Mathf.Max(12, Mathf.CeilToInt((to - from) * length));
                float found = Mathf.Clamp(minimizer.Minimize(splines[i], p => Vector3.Distance(p, point), from, to), from, to);
                float distance = Vector3.Distance(splines[i].GetPosition(found), point);
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = i;
                    bestParameter = found;
                }
            }

            active = best;
            parameter = bestParameter;
            Spline spline = splines[active];
            Vector3 pathPoint = spline.GetPosition(parameter);
            pathRotation = spline.GetOrientation(parameter);
            Vector3 right = pathRotation * Vector3.right;
            position = point - right * Vector3.Dot(point - pathPoint, right);

            velocity = global ? Vector3.zero : (point - this.position) / Time.fixedDeltaTime;
            this.position = position;
            tracking = true;
            if (firstRunTime < 0f)
            {
                firstRunTime = Time.time;
            }

            // The turn of the path seen from above: the curvature across the level direction of travel.
            Vector3 forward = spline.GetTangent(parameter).normalized;
            Vector3 level = new Vector3(forward.x, 0f, forward.z);
            float curvature = level.sqrMagnitude > 1e-6f ? Vector3.Cross(forward, spline.GetCurvature(parameter)).y / Mathf.Pow(level.magnitude, 3f) : 0f;
            leanRadius = Mathf.Abs(curvature) > 1e-4f ? 1f / curvature : 0f;

            specialPathAlignModePrevious = specialPathAlignMode;
            specialPathAlignMode = false;
            foreach (AlignSection section in specialAlignSections)
            {
                if (section.spline == spline && parameter >= section.start && parameter <= section.end)
                {
                    specialPathAlignMode = true;
                }
            }

            rotation = pathRotation * Quaternion.Euler(0f, yawOffsetDeg, 0f);
            eulerRotation = rotation.eulerAngles;
            // The centre a bicycle turns about: on the line of its rear axle, at the lean radius.
            float rearAxle = target.transform.InverseTransformPoint(CharacterLookup.Instance.RearWheel.transform.position).z;
            leanRadiusCenter = pathPoint + rotation * Vector3.forward * rearAxle + Vector3.Cross(Vector3.up, level.normalized) * leanRadius;
        }

        public void SetPathRotationOffset(Vector3 offset)
        {
            pathRotationOffset = offset;
        }

        public Vector3 GetPathRotationOffset()
        {
            return pathRotationOffset;
        }

        /// <summary>
        /// While airborne the search keeps to the spline the rider left.
        /// </summary>
        public void setWheelsOnGroundState(bool state)
        {
            wheelsOnGround = state;
        }

        /// <summary>
        /// Speed along the path, either way, in m/s.
        /// </summary>
        public float GetSpeed()
        {
            return Mathf.Abs(Vector3.Dot(velocity, pathRotation * Vector3.forward));
        }

        public float GetHorizontalSpeed()
        {
            return new Vector3(velocity.x, 0f, velocity.z).magnitude;
        }

        public float GetVerticalSpeed()
        {
            return velocity.y;
        }

        public float getTimeSinceFirstRun()
        {
            return firstRunTime < 0f ? 0f : Time.time - firstRunTime;
        }

        /// <summary>
        /// The turn radius of the path at the rider, seen from above: positive turning right along the spline,
        /// negative turning left, 0 when straight.
        /// </summary>
        public float GetLeanRadius()
        {
            return leanRadius;
        }

        public Vector3 GetLeanRadiusCenter()
        {
            return leanRadiusCenter;
        }

        /// <summary>
        /// How far along the whole course the rider is, 0 at the start of the first spline, 1 at the end of the
        /// last.
        /// </summary>
        public float GetProgressParameter()
        {
            return courseLength > 0f ? (courseStarts[active] + parameter * splines[active].Length) / courseLength : 0f;
        }

        public GameObject getActiveSplineGameObject()
        {
            return splines[active].gameObject;
        }

        /// <summary>
        /// The path's own orientation at the rider, without the rider's yaw offset.
        /// </summary>
        public void GetQuaternion(out Quaternion rotation)
        {
            rotation = pathRotation;
        }

        /// <summary>
        /// The rider's parameter, 0..1, on the active spline.
        /// </summary>
        public void GetParameter(out float parameter)
        {
            parameter = this.parameter;
        }

        public void GetPosition(out Vector3 position)
        {
            position = this.position;
        }
    }
}
