/*
 * Checks CameraOcclusion on the camera view. A Ground-layer renderer between view and rider gets
 * the swap-in material and keeps it while it stays in the way. One marked CameraOcclusionIgnore
 * keeps its own material. Once the wall is moved aside, its original material returns even with a
 * renderer-less collider left on the line of sight.
 */
using MIVATOR;
using UnityEngine;
using Xunit;

namespace Game.Tests.Camera
{
    public class CameraOcclusionTests : World
    {
        [Fact]
        public void AnOccluderBetweenCameraAndRiderIsSeeThroughUntilItIsNoLongerInTheWay()
        {
            var level = new CameraLevel();
            level.Ride(20, 0f);
            // The wall sits midway between view and rider, and the ignored one midway between that
            // point and the view, so both block the line of sight.
            var between = (level.View.position + level.Rider.PathCenter.transform.position) / 2f;
            var wall = wallAt(between);
            var ignored = wallAt(between + (level.View.position - between) * 0.5f);
            ignored.AddComponent<CameraOcclusionIgnore>();
            var brick = wall.GetComponent<Renderer>().material;
            var seeThrough = level.View.GetComponent<CameraOcclusion>().swapInMaterial;

            level.Ride(1, 0f);
            Assert.Same(seeThrough, wall.GetComponent<Renderer>().material);
            Assert.NotSame(seeThrough, ignored.GetComponent<Renderer>().material);
            level.Ride(1, 0f);
            Assert.Same(seeThrough, wall.GetComponent<Renderer>().material);

            // A collider without a renderer in the way is passed over.
            var bare = new GameObject("Bare", typeof(BoxCollider)) { layer = LayerMask.NameToLayer("Ground") };
            bare.transform.position = between;
            // Lifting the wall 10 m clears the line, leaving only the bare collider there.
            wall.transform.position += new Vector3(0f, 10f, 0f);
            level.Ride(1, 0f);
            Assert.Same(brick, wall.GetComponent<Renderer>().material);
        }

        /// <summary>
        /// A thin 0.5 × 3 × 3 Ground-layer cube with its own new material, so a swap can be told
        /// apart by reference.
        /// </summary>
        static GameObject wallAt(Vector3 position)
        {
            var wall = GameObject.CreatePrimitive(PrimitiveType.Cube);
            wall.layer = LayerMask.NameToLayer("Ground");
            wall.transform.position = position;
            wall.transform.localScale = new Vector3(0.5f, 3f, 3f);
            wall.GetComponent<Renderer>().sharedMaterials = new[] { new Material(Shader.Find("Standard")) };
            return wall;
        }
    }
}
