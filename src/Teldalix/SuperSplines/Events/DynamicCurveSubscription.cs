/*
 * Keeps one EventHandler attached to the CurveUpdated event of at most one curve at a time:
 * ResubscribeForUpdates moves the subscription when the curve changes, and UnsubscribeForUpdates
 * detaches it.
 */
using System;

namespace Teldalix.SuperSplines.Events
{
    public class DynamicCurveSubscription
    {
        private readonly EventHandler _updateHandler;
        
        private IDynamicCurve _previousCurve;

        public DynamicCurveSubscription(EventHandler updateHandler)
            : this(updateHandler, string.Empty)
        {
            
        }

        public DynamicCurveSubscription(EventHandler updateHandler, string componentName)
        {
            _updateHandler = updateHandler;
        }

        public void ResubscribeForUpdates(Curve curve)
        {
            // Returns early for the same reference; a curve that is not an IDynamicCurve leaves
            // the field null, so passing it again just unsubscribes nothing and re-casts.
            if (ReferenceEquals(_previousCurve, curve))
            {
                return;
            }

            UnsubscribeForUpdates();

            // The cast yields null for curves without update events, which then get no
            // subscription.
            _previousCurve = curve as IDynamicCurve;
            if (_previousCurve == null)
            {
                return;
            }

            _previousCurve.CurveUpdated += _updateHandler;
        }

        public void UnsubscribeForUpdates()
        {
            if (_previousCurve == null)
            {
                return;
            }
            
            _previousCurve.CurveUpdated -= _updateHandler;
            _previousCurve = null;
        }
    }
}
