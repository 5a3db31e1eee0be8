/*
 * Tests for the area tester from Program.Preview, which returns a tester that is set up, one that
 * is not, and the transform under which previews are created. RefreshArea replaces the previews,
 * and ClearArea removes them all.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Example;

namespace Tests
{
    public class TesterTests : SceneTest
    {
        [Fact]
        public void RefreshReplacesThePreviewsWithinTheAreaAndClearDeletesThem()
        {
            var (tester, _, previews) = Program.Preview();
            // Setting _densityRange to (1, 1) on the group fixes the count the assertions below
            // rely on.
            Scene.Set(tester.Group, ("_densityRange", new Vector2(1, 1)));

            tester.RefreshArea();
            List<Transform> first = previews.Cast<Transform>().ToList();
            // Nine cells are drawn for; the empty entries among them make no preview.
            Assert.InRange(first.Count, 1, 8);
            // No two previews share a position.
            Assert.Equal(first.Count, first.Select(preview => preview.position.ToString()).Distinct().Count());
            Assert.All(first, preview => Assert.InRange(preview.position.x, 2f, 8f));

            tester.RefreshArea();
            // A second refresh destroys every preview from the first.
            Assert.All(first, preview => Assert.True(preview == null));
            Assert.NotEqual(0, previews.childCount);

            tester.ClearArea();
            Assert.Equal(0, previews.childCount);
        }

        [Fact]
        public void TesterNotSetUpWarnsAndLeavesThePreviews()
        {
            var (tester, unsetTester, previews) = Program.Preview();
            tester.RefreshArea();
            List<Transform> before = previews.Cast<Transform>().ToList();

            // Without setup the tester only warns, leaving the earlier previews in place.
            unsetTester.RefreshArea();
            Assert.Contains("Warning: Tester Isn't Set Up.", Output);
            Assert.Equal(before, previews.Cast<Transform>().ToList());
        }
    }
}
