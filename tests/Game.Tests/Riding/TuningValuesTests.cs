/*
 * Checks a blended float that interpolates between min and max, and a dithered one that only
 * returns the ends, with max in the blend's share of draws. It also checks a vector filter that
 * averages its latest samples.
 */
using MIVATOR;
using UnityEngine;
using Xunit;

namespace Game.Tests.Riding
{
    public class TuningValuesTests : World
    {
        [Fact]
        public void BlendLerpsBetweenTheEndsAndDitherGivesOnlyTheEndsInTheBlendsShare()
        {
            var blended = new BlendedValues.BlendFloat { min = 2f, max = 6f };
            // Blend 0.25 gives 2 + 0.25 × (6 − 2) = 3.
            blended.setBlend(0.25f);
            Assert.Equal(3f, blended.value());

            var dithered = new BlendedValues.DitherBlendFloat { min = 0f, max = 1f };
            dithered.setBlend(0.25f);
            var locked = 0;
            for (var i = 0; i < 8; i++)
            {
                var value = dithered.value();
                Assert.True(value == 0f || value == 1f);
                locked += value == 1f ? 1 : 0;
            }
            Assert.Equal(2, locked);
        }

        [Fact]
        public void FilterAveragesTheLastCountSamplesAndSetCountKeepsThem()
        {
            var filter = new FilterValues.VectorValues();
            Assert.Equal(Vector3.zero, filter.getValue());
            filter.setCount(2);
            filter.addValue(new Vector3(2f, 0f, 0f));
            filter.setCount(2);
            filter.addValue(new Vector3(4f, 0f, 0f));
            filter.addValue(new Vector3(8f, 0f, 0f));
            // Calling setCount(2) again keeps the stored sample; with three samples only the last
            // two count, (4 + 8) / 2 = 6.
            Assert.Equal(new Vector3(6f, 0f, 0f), filter.getValue());
        }
    }
}
