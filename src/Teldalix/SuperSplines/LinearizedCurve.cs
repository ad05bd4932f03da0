/*
 * Exposes another Curve as a Unity component through a Polyline approximation of it, answering
 * every position, tangent, curvature, normal, orientation and distance query from that polyline.
 * Changes come in through a subscription to the referenced curve, which calls UpdateCurve. The
 * polyline's own CurveUpdated event goes back out as this component's CurveUpdated. OnEnable and
 * OnDisable attach and detach both links, and OnValidate keeps the component from referencing
 * itself.
 */
using System;
using Teldalix.SuperSplines.Events;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Serialization;

namespace Teldalix.SuperSplines
{
    [AddComponentMenu("SuperSplines/Curves/Linearized/Linearized Curve")]
    [ExecuteInEditMode]
    public sealed class LinearizedCurve : OrientedCurve, IDynamicCurve
    {
        [SerializeField]
        private Curve _curve;
        [SerializeField]
        private Polyline _polyline = new Polyline();

        /// <summary>
        /// Created once in the constructor with OnReferenceCurveUpdated as its callback, and
        /// pointed at the current Curve whenever OnEnable or OnValidate runs.
        /// </summary>
        private readonly DynamicCurveSubscription _updateSubscription;
        /// <summary>
        /// Not serialized, so it starts false on every new instance, and the first Polyline access
        /// rebuilds the approximation.
        /// </summary>
        private bool _isInitialized = false;
        
        public LinearizedCurve()
        {
            _updateSubscription = new DynamicCurveSubscription(OnReferenceCurveUpdated, "(LinearizedCurve)");
            _isInitialized = false;
        }
        
        
        public Curve Curve
        {
            get => _curve;
            
            // OnValidate runs only when the reference actually changes, so reassigning the same
            // curve does not trigger a rebuild or a resubscription.
            set
            {
                var previousValue = _curve;
                _curve = value;
                if (_curve != previousValue)
                {
                    OnValidate();
                }
            }
        }

        public event EventHandler CurveUpdated;
        
        public bool LinearizeOrientation
        {
            get => Polyline.LinearizeOrientation;
            set
            {
                Polyline.LinearizeOrientation = value;
                UpdateCurve();
            }
        }
        
        public bool LinearizeTangents
        {
            get => Polyline.LinearizeTangents;
            set
            {
                Polyline.LinearizeTangents = value;
                UpdateCurve();
            }
        }
        
        public bool LinearizeNormals
        {
            get => Polyline.LinearizeNormals;
            set
            {
                Polyline.LinearizeNormals = value;
                UpdateCurve();
            }
        }
        
        public int Resolution
        {
            get => Polyline.Resolution;
            set
            {
                // The old value is read first so that an unchanged resolution skips the rebuild.
                var previousValue = Polyline.Resolution;
                Polyline.Resolution = value;
                if (previousValue != value)
                {
                    UpdateCurve();
                }
            }
        }

        public override float Length => Polyline.Length;

        public override bool IsClosed => Polyline.IsClosed;
        /// <summary>
        /// Each read copies _curve onto the polyline, so it follows the serialized reference even
        /// after Inspector edits, and calls Initialize, so the first query builds the polyline.
        /// </summary>
        private Polyline Polyline
        {
            get
            {
                _polyline.Curve = _curve;
                Initialize();
                return _polyline;
            }
        }

        /// <summary>
        /// Returns true only on the call that performed the first update, and false on every later
        /// call.
        /// </summary>
        public bool Initialize()
        {
            if (_isInitialized)
                return false;
            
            // The flag is set before UpdateCurve because UpdateCurve calls Initialize again;
            // setting it afterwards would recurse without end.
            _isInitialized = true;
            UpdateCurve();
            return true;
        }
        
        public bool RequestUpdate()
        {
            UpdateCurve();
            return true;
        }
        
        public void UpdateCurve()
        {
            // On the first call, the nested UpdateCurve inside Initialize has already run
            // Polyline.Update, so returning here avoids updating twice.
            if (Initialize()) return;

            Polyline.Update();
        }
        
        public override Vector3 GetPosition(float parameter) => Polyline.GetPosition(parameter);

        public override Vector3 GetTangent(float parameter) => Polyline.GetTangent(parameter);

        public override Vector3 GetCurvature(float parameter) => Polyline.GetCurvature(parameter);

        public override Vector3 GetNormal(float parameter) => Polyline.GetNormal(parameter);

        public override Quaternion GetOrientation(float parameter) => Polyline.GetOrientation(parameter);

        public override float ConvertDistanceToParameter(float distance) => Polyline.ConvertDistanceToParameter(distance);

        public override float ConvertParameterToDistance(float parameter) => Polyline.ConvertParameterToDistance(parameter);

        #region Unity Callbacks

        private void OnEnable()
        {
            Polyline.CurveUpdated += OnInternalUpdate;
            _updateSubscription.ResubscribeForUpdates(Curve);
            UpdateCurve();
        }
        
        private void OnDisable()
        {
            Polyline.CurveUpdated -= OnInternalUpdate;
            _updateSubscription.UnsubscribeForUpdates();
        }

        private void OnValidate()
        {
            // Clearing Curve goes through the setter, which re-enters OnValidate with a null
            // reference before this call finishes its own update and resubscription.
            if (Curve == this)
            {
                Debug.LogWarning($"{name} can't linearize itself. Setting Curve to null.");
                Curve = null;
            }
            
            UpdateCurve();
            
            _updateSubscription.ResubscribeForUpdates(Curve);
        }
        
        private void OnDrawGizmos()
        {
            UnityEngine.Gizmos.color = new Color(1f, 0f, 0f, 0.3f);
            DrawCurveGizmo();
        }
        
        private void OnDrawGizmosSelected()
        {
            UnityEngine.Gizmos.color = Color.red;
            DrawCurveGizmo();
        }
        
        private void DrawCurveGizmo()
        {
            // Reads _polyline directly so that drawing neither reassigns the curve nor triggers
            // initialization. With fewer than two positions, the loop draws nothing.
            if (_polyline.Positions == null)
                return;
            
            for (int i = 0; i < _polyline.Positions.Length - 1; i++)
            {
                Gizmos.DrawLine(_polyline.Positions[i], _polyline.Positions[i + 1]);
            }
        }

        #endregion
        
        private void OnInternalUpdate(object sender, EventArgs eventArgs)
        {
            // Passes this as the sender, so listeners see the LinearizedCurve rather than the
            // internal polyline.
            CurveUpdated?.Invoke(this, eventArgs); // pass on event
        }

        private void OnReferenceCurveUpdated(object sender, EventArgs eventArgs) => UpdateCurve();
    }
}
