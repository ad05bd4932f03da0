using Teldalix.SuperSplines.Events;
using UnityEngine;

namespace Teldalix.SuperSplines
{
    /// <summary>
    /// Base of the components that build geometry from a curve. Generate runs at Start, once the components
    /// beside it (such as mesh modifiers) are enabled, on UpdateGeometry, and whenever a dynamic Curve raises
    /// CurveUpdated.
    /// </summary>
    public abstract class CurveGeometry : MonoBehaviour
    {
        public Curve Curve;

        private readonly DynamicCurveSubscription _updateSubscription;

        protected CurveGeometry()
        {
            _updateSubscription = new DynamicCurveSubscription((sender, args) => UpdateGeometry(), "(CurveGeometry)");
        }

        public void UpdateGeometry()
        {
            _updateSubscription.ResubscribeForUpdates(Curve);
            Generate();
        }

        protected abstract void Generate();

        protected virtual void OnEnable()
        {
            _updateSubscription.ResubscribeForUpdates(Curve);
        }

        protected virtual void Start()
        {
            UpdateGeometry();
        }

        protected virtual void OnDisable()
        {
            _updateSubscription.UnsubscribeForUpdates();
        }
    }
}
