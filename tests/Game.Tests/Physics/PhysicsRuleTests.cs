using System.Collections.Generic;
using Game.Tests.Triggers;
using UnityEngine;
using Xunit;

namespace Game.Tests.Physics
{
    public class PhysicsRuleTests : World
    {
        class Recorder : MonoBehaviour
        {
            public readonly List<string> log = new List<string>();
            void OnTriggerEnter(Collider other) => log.Add("Enter " + other.gameObject.name);
            void OnTriggerStay(Collider other) => log.Add("Stay " + other.gameObject.name);
            void OnTriggerExit(Collider other) => log.Add("Exit " + other.gameObject.name);
        }

        [Fact]
        public void TriggerEntersOnceStaysAndExitsWhenTheColliderIsDisabledOrDestroyed()
        {
            var trigger = LevelTriggerTests.Trigger(new Vector3(2f, 2f, 2f)).AddComponent<Recorder>();
            new GameObject("Wall", typeof(BoxCollider));    // no Rigidbody on either side: no messages
            var bike = LevelTriggerTests.Body("Bike", Vector3.zero).AddComponent<Recorder>();

            EngineHost.Step(0.02f);
            EngineHost.Step(0.02f);
            bike.GetComponent<BoxCollider>().enabled = false;
            EngineHost.Step(0.02f);
            EngineHost.Step(0.02f);
            bike.GetComponent<BoxCollider>().enabled = true;
            EngineHost.Step(0.02f);
            Object.Destroy(bike.gameObject);
            EngineHost.Step(0.02f);
            EngineHost.Step(0.02f);

            Assert.Equal(new[] { "Enter Bike", "Stay Bike", "Exit Bike", "Enter Bike", "Stay Bike", "Exit Bike" }, trigger.log);
            Assert.Equal(new[] { "Enter Trigger", "Stay Trigger", "Exit Trigger", "Enter Trigger", "Stay Trigger" }, bike.log);
        }

        [Fact]
        public void RaysHitTheNearFaceOfCollidersInTheMaskButNotOneTheyStartIn()
        {
            var ground = new GameObject("Ground", typeof(BoxCollider)) { layer = LayerMask.NameToLayer("Ground") };
            ground.transform.position = new Vector3(0f, 0f, 10f);
            var start = LevelTriggerTests.Body("Bike", Vector3.zero);
            LevelTriggerTests.Body("Bike", new Vector3(0f, 0f, 5f));
            LayerMask groundOnly = 1 << 3;

            var hits = UnityEngine.Physics.RaycastAll(Vector3.zero, Vector3.forward * 3f, 20f, groundOnly);
            Assert.Same(ground.transform, Assert.Single(hits).transform);
            Assert.Equal(new Vector3(0f, 0f, 9.5f), hits[0].point);
            Assert.Equal(2, UnityEngine.Physics.RaycastAll(Vector3.zero, Vector3.forward, 20f).Length);
            Assert.Empty(UnityEngine.Physics.RaycastAll(Vector3.zero, Vector3.forward, 9f, groundOnly));

            Assert.True(UnityEngine.Physics.Linecast(new Vector3(0f, 0f, 20f), Vector3.zero, out var hit));
            Assert.Equal(new Vector3(0f, 0f, 10.5f), hit.point);
            Assert.DoesNotContain(UnityEngine.Physics.RaycastAll(Vector3.zero, Vector3.forward, 20f), h => h.transform == start.transform);
        }

        [Fact]
        public void ForcesChangeTheVelocitiesByTheirMode()
        {
            var body = new GameObject("Body").AddComponent<Rigidbody>();
            body.mass = 2f;
            body.maxAngularVelocity = 100f;
            body.transform.rotation = Quaternion.Euler(0f, 90f, 0f);

            body.AddForceAtPosition(new Vector3(0f, 10f, 0f), Vector3.zero, ForceMode.Force);
            LevelTriggerTests.Near(new Vector3(0f, 0.1f, 0f), body.velocity);
            body.AddForceAtPosition(new Vector3(0f, 10f, 0f), new Vector3(1f, 0f, 0f), ForceMode.Impulse);
            LevelTriggerTests.Near(new Vector3(0f, 5.1f, 0f), body.velocity);
            LevelTriggerTests.Near(new Vector3(0f, 0f, 10f), body.angularVelocity);

            body.angularVelocity = Vector3.zero;
            body.AddRelativeTorque(new Vector3(0f, 0f, 50f));   // local z is world x after the turn
            LevelTriggerTests.Near(new Vector3(1f, 0f, 0f), body.angularVelocity);
            body.maxAngularVelocity = 7f;
            body.AddRelativeTorque(new Vector3(0f, 0f, 1000f));
            LevelTriggerTests.Near(new Vector3(7f, 0f, 0f), body.angularVelocity);

            body.constraints = RigidbodyConstraints.FreezeRotationX;
            body.AddRelativeTorque(new Vector3(0f, 0f, -1000f));
            body.isKinematic = true;
            body.AddForceAtPosition(Vector3.up, Vector3.zero, ForceMode.VelocityChange);
            LevelTriggerTests.Near(new Vector3(7f, 0f, 0f), body.angularVelocity);
            LevelTriggerTests.Near(new Vector3(0f, 5.1f, 0f), body.velocity);
        }
    }
}
