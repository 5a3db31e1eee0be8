/*
 * Checks the endless road and its helpers in a live stub scene. Each test builds objects with
 * Program helpers or directly, advances frames with the inherited Step, and reads the result by
 * child names such as CHUNK_PARENT, Origin, Connection and Area. The road tests follow the chain
 * of pieces under CHUNK_PARENT, while the pool, spawn group and transition tests call those
 * classes directly. Private serialized fields are filled through Scene.Set before any Awake can
 * read them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Example;
using Norvonor.LPEngine.Highway;
using Norvonor.LPEngine.ObjectPooling;
using Norvonor.LPEngine.Utilities;

namespace Tests
{
    public class HighwayTests : SceneTest
    {
        /// <summary>
        /// Children of the road's CHUNK_PARENT in child order; later assertions compare these lists
        /// element by element, so the order matters.
        /// </summary>
        private static List<Transform> Pieces(GameObject road)
        {
            return Program.Find(road.transform, "CHUNK_PARENT").Cast<Transform>().ToList();
        }

        private static Vector3 Point(Transform piece, string name)
        {
            return Program.Find(piece, name).position;
        }

        /// <summary>
        /// Each piece's Origin must sit within 0.001 of the previous piece's Connection, and each
        /// Connection lies at a smaller x than its own Origin, so the chain runs toward negative x.
        /// </summary>
        private static void AssertJoined(List<Transform> pieces)
        {
            for (int i = 1; i < pieces.Count; i++)
            {
                Assert.True((Point(pieces[i], "Origin") - Point(pieces[i - 1], "Connection")).magnitude < 1e-3f);
                Assert.True(Point(pieces[i], "Connection").x < Point(pieces[i], "Origin").x);
            }
        }

        /// <summary>
        /// Makes a group whose items each spawn one prefab, with both ends of the density range
        /// equal so the density is fixed; the field names, spelling included, must match the
        /// fields, since Scene.Set finds them by name and throws MissingFieldException otherwise.
        /// </summary>
        private static SpawnGroup Group(float density, params GameObject[] prefabs)
        {
            var items = prefabs.Select(prefab => Scene.Set(new SpawnGroup.SpawnGroupItem(), ("_spwanObject", prefab))).ToArray();
            return Scene.Set(new GameObject("Group").AddComponent<SpawnGroup>(), ("_spawnableItems", items), ("_densityRange", new Vector2(density, density)));
        }

        [Fact]
        public void RoadChainsPiecesPastTheDespawnMarkerAndRecyclesThePassedOne()
        {
            // The first two arguments are read here as the despawn marker's x and a speed of 20
            // units per second, as the frame count below uses them.
            GameObject road = Program.Road(100, 20, null);
            Step(2, 1 / 60f);
            List<Transform> built = Pieces(road);
            AssertJoined(built);
            // The chain reaches from x 100 or beyond on the marker side down to x 0 or less.
            Assert.True(Point(built[0], "Origin").x >= 100);
            Assert.True(Point(built[built.Count - 1], "Connection").x <= 0);

            // The oldest piece goes once its pivot is its own length past the despawn marker.
            float length = (Point(built[0], "Origin") - Point(built[0], "Connection")).magnitude;
            // At 20/60 units per frame, a 10-unit piece with its pivot at x 100 needs (100 + 10 -
            // 100) / 0.333, about 30 frames; one frame short of that nothing has changed, and two
            // frames later it is gone.
            int frames = (int)((100 + length - built[0].position.x) / (20 / 60f));
            Step(frames - 1, 1 / 60f);
            Assert.Equal(built, Pieces(road));
            Step(2, 1 / 60f);
            List<Transform> recycled = Pieces(road);
            // The passed piece has left the front, the rest moved up in order, and the count is
            // unchanged, so a piece joined at the far end as the old one went.
            Assert.Equal(built.Skip(1), recycled.Take(built.Count - 1));
            Assert.Equal(built.Count, recycled.Count);
            AssertJoined(recycled);
        }

        [Fact]
        public void ControllerTurnsItselfOffWithoutMarkers()
        {
            // Added with no serialized fields set, so the controller has no markers to work with.
            var controller = new GameObject("Road").AddComponent<SpawnController>();
            Step(3, 1 / 60f);
            Assert.False(controller.enabled);
            Assert.Null(Program.Find(controller.transform, "CHUNK_PARENT"));
        }

        [Fact]
        public void PieceFillsDistinctCellsOfItsAreaAndReturnsAllOnDespawn()
        {
            Transform assets = Program.Assets();
            SpawnGroup group = Program.Scenery(assets, Program.Child(assets, "Tree"), Program.Child(assets, "Rock"));
            // Density is fixed at 1 so the piece asks for a set number of items.
            Scene.Set(group, ("_densityRange", new Vector2(1, 1)));
            Transform poolParent = new GameObject("Pool").transform;
            var pool = new MultiObjectPool(poolParent);
            // IntanceT is the pool item's member as spelled; the piece is drawn from the same pool
            // that its scenery uses.
            SpawnChunk piece = pool.GetInstance(Program.Piece(assets, "Short", 10)).IntanceT;

            piece.OnSpawn(group, pool);
            List<Transform> scenery = Program.Find(piece.transform, "Area").Cast<Transform>().ToList();
            int placeholders = poolParent.Cast<Transform>().Count(child => child.gameObject.name == "Placeholder");
            // Each of the 15 slots ends up either as a scenery child under Area or as a
            // Placeholder in the pool parent; the range 1 to 14 requires at least one of each
            // kind.
            Assert.Equal(15, scenery.Count + placeholders);
            Assert.InRange(placeholders, 1, 14);
            // Positions are compared as two-decimal strings, so no two items may share a place to
            // within 0.01.
            Assert.Equal(scenery.Count, scenery.Select(item => item.position.ToString()).Distinct().Count());
            Assert.All(scenery, item => Assert.InRange(item.localScale.x, 0.8f, 1.2f));
            Assert.All(scenery, item => Assert.InRange(item.position.x, -3f, 3f));

            piece.OnDespawn();
            Assert.Empty(Program.Find(piece.transform, "Area"));
            // After despawn the pool parent holds 16 children with only one active, so the 15
            // returned objects are all inactive.
            Assert.Equal(16, poolParent.childCount);
            Assert.Equal(1, poolParent.Cast<Transform>().Count(child => child.gameObject.activeSelf));
        }

        [Fact]
        public void PoolReusesReturnedInstancesAndPlaceholders()
        {
            Transform poolParent = new GameObject("Pool").transform;
            var pool = new MultiObjectPool(poolParent);
            GameObject prefab = Program.Child(Program.Assets(), "Tree");

            MultiObjectPool.Item item = pool.GetInstance(prefab);
            // Detached first, so the check below shows that Return puts the instance back under
            // the pool parent.
            item.Instance.transform.SetParent(null);
            item.Return();
            Assert.False(item.Instance.activeSelf);
            Assert.Same(poolParent, item.Instance.transform.parent);
            Assert.Same(item.Instance, pool.GetInstance(prefab).Instance);
            Assert.True(item.Instance.activeSelf);
            // The first instance is out again, so a second request for the same prefab must make a
            // new one.
            Assert.NotSame(item.Instance, pool.GetInstance(prefab).Instance);

            // A null prefab yields a Placeholder object that is pooled apart from prefab
            // instances: a returned placeholder is reused for null but not handed out for the
            // prefab.
            MultiObjectPool.Item placeholder = pool.GetInstance(null);
            Assert.NotNull(placeholder.Instance);
            placeholder.Return();
            Assert.Same(placeholder.Instance, pool.GetInstance(null).Instance);
            Assert.NotSame(placeholder.Instance, pool.GetInstance(prefab).Instance);
        }

        [Fact]
        public void TransitionMovesToTheNextStageOnceUsedAndItsStartTimeHasPassed()
        {
            // The third argument is read here as the next stage's start time: after one second
            // every piece is still Short, and by three seconds the newest one is Long.
            GameObject road = Program.Road(100, 20, 1.5f);
            Step(60, 1 / 60f);
            Assert.All(Pieces(road), piece => Assert.Equal("Short(Clone)", piece.gameObject.name));
            Step(120, 1 / 60f);
            Assert.Equal("Long(Clone)", Pieces(road).Last().gameObject.name);
        }

        [Fact]
        public void TransitionHoldsAnUnusedStageStepsOncePerFrameAndKeepsTheLast()
        {
            var chunks = Enumerable.Range(0, 3).Select(i => new GameObject("Stage " + i).AddComponent<SpawnChunk>()).ToArray();
            // Stages start at 0, 1 and 2 seconds, each with one chunk and an item-less group of
            // density 1.
            var stages = chunks.Select((chunk, i) => new TransitionSpawnGroupProvider.SpawnGroupTransitionGroup
            {
                StartTime = i,
                Chunks = new[] { chunk },
                Groups = new[] { Group(1) },
            }).ToArray();
            var providerObject = new GameObject("Provider");
            // The object stays inactive while the component is added, because AddComponent wakes
            // an active object at once and Awake must already see _transitionGroups.
            providerObject.SetActive(false);
            var provider = Scene.Set(providerObject.AddComponent<TransitionSpawnGroupProvider>(), ("_transitionGroups", stages));
            providerObject.SetActive(true);

            // Five seconds pass every start time, yet stage 0 is held because nothing has used it
            // yet.
            Step(1, 5);
            Assert.Same(chunks[0], provider.GetSpawnChunk());
            provider.GetSpawnGroup();
            // Stage 1 is flagged as used by hand, so it can be left as soon as it is reached; the
            // two zero-length frames show that only one stage is passed per frame.
            stages[1].UsedFlag = true;
            Step(1, 0);
            Assert.Same(chunks[1], provider.GetSpawnChunk());
            Step(1, 0);
            Assert.Same(chunks[2], provider.GetSpawnChunk());
            provider.GetSpawnGroup();
            // With the last stage used and more time passing, the provider stays on it.
            Step(3, 1);
            Assert.Same(chunks[2], provider.GetSpawnChunk());
        }

        [Fact]
        public void TransitionItemsShareTheCountByT()
        {
            GameObject tree = new GameObject("Tree");
            GameObject rock = new GameObject("Rock");
            // With t at 0.25, 10 × 0.25 = 2.5 comes out as 2 items from the second group, and the
            // other 8 come from the first.
            SpawnGroup.SpawnGroupItem[] items = SpawnGroup.GetTransitionItems(10, Group(1, tree), Group(1, rock), 0.25f);
            Assert.Equal(8, items.Count(item => item.Item == tree));
            Assert.Equal(2, items.Count(item => item.Item == rock));
        }

        [Fact]
        public void ItemCountIsTruncatedAndPicksFollowTheWeights()
        {
            SpawnGroup group = Group(0.5f, new GameObject("Tree"));
            // Density 0.5 gives 7 × 0.5 = 3.5, truncated to 3, and 1 × 0.5 = 0.5, truncated to
            // none.
            Assert.Equal(3, group.GetRandomItems(7).Length);
            Assert.Empty(group.GetRandomItems(1));

            // Weights 0, 3 and 1 total 4; GetWeightedRandom draws 0 to 3 and subtracts the weights
            // in turn, so the zero-weight chunk never takes the draw below 0, the second chunk
            // takes draws 0 to 2 and the third takes draw 3.
            var chunks = new[] { 0, 3, 1 }.Select(weight => Scene.Set(new GameObject("Piece").AddComponent<SpawnChunk>(), ("_weight", weight))).ToArray();
            var picks = Enumerable.Range(0, 4000).Select(i => chunks.GetWeightedRandom()).ToList();
            Assert.DoesNotContain(chunks[0], picks);
            // Three quarters of 4000 is 3000; the range allows 200 either way for chance.
            Assert.InRange(picks.Count(pick => pick == chunks[1]), 2800, 3200);
        }
    }
}
