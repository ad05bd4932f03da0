/*
 * Checks that genBelt makes links from a template, spaces them along a circular belt and moves
 * them around it over time. The template itself is left unchanged.
 */
using System.Linq;
using Teldalix.SuperSplines.Animators;
using UnityEngine;
using Xunit;

namespace Game.Tests.Splines
{
    public class GenBeltTests : World
    {
        [Fact]
        public void LinksAreSpacedAlongTheBeltAndRunAroundIt()
        {
            // A radius of 1.7/(2π) makes the belt exactly 1.7 long. The links' 0.17 spacing
            // therefore fits ten times around it.
            var belt = CurveTests.MakeCircle(1.7f / (2f * Mathf.PI), Vector3.zero);
            // The registered factory lets Resources.Load return a GameObject that already carries
            // a CurveAnimator.
            EngineHost.RegisterResource("Test/Link", () => new GameObject("Link", typeof(CurveAnimator)));
            var template = Resources.Load<GameObject>("Test/Link");
            var generator = new GameObject("Belt").AddComponent<genBelt>();
            generator.link = template;
            generator.belt = belt;

            EngineHost.Run(0.5f);

            var links = Object.FindObjectsOfType<CurveAnimator>();
            Assert.Equal(11, links.Length);
            // The links are expected to run backwards at 4 units per second. Mathf.Repeat wraps
            // each offset minus that travel back into 0 to 1.7 before the position is looked up on
            // the belt.
            var travelled = -4f * Time.time;
            for (var i = 0; i < links.Length; i++)
            {
                Assert.Equal(0.17f * i, links[i].Offset, 4);
                Assert.Equal(new Vector3(0.07f, 0.4f, 0.05f), links[i].transform.localScale);
                var distance = Mathf.Repeat(0.17f * i + travelled, belt.Length);
                CurveTests.Near(belt.GetPosition(belt.ConvertDistanceToParameter(distance)), links[i].transform.position);
            }
            // The template itself is left as it was.
            Assert.Null(template.GetComponent<CurveAnimator>().Curve);
            Assert.Equal(Vector3.one, template.transform.localScale);
        }
    }
}
