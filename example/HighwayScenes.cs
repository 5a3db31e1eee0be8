/*
 * Runs the highway scenes and the spawn tester preview. Highway builds a road through Road and
 * steps the scene at 60 frames a second. Each frame it compares the children under CHUNK_PARENT
 * with the previous frame's list, to report when the road first appears and when the list of
 * pieces changes. Road, Piece and Scenery build their objects under an inactive root and fill the
 * serialized fields before activating it. Tester and Preview build a SpawnTester the same way but
 * never activate it, and print the previews under its temporary parent after each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Norvonor.LPEngine.Highway;

namespace Example
{
    public static partial class Program
    {
        /// <summary>
        /// The road between markers DISTANCE apart; with a stage 2 time, on a two-stage sequence.
        /// </summary>
        private static void Highway(float distance, float speed, int frames, float? stage2Time)
        {
            GameObject root = Road(distance, speed, stage2Time);
            Console.WriteLine($"Spawn marker (0.00, 0.00, 0.00), despawn marker ({distance:F2}, 0.00, 0.00)");

            List<Transform> pieces = new List<Transform>();
            for (int frame = 1; frame <= frames; frame++)
            {
                Scene.Step(1 / 60f);
                // Find searches the whole subtree depth-first by name. Until CHUNK_PARENT exists,
                // the previous list is kept, so nothing is reported.
                Transform chunkParent = Find(root.transform, "CHUNK_PARENT");
                // Cast<Transform> enumerates the direct children in sibling order, so below, the
                // last entry is read as the newest piece and the one before it as the piece it
                // joins.
                List<Transform> now = chunkParent == null ? pieces : chunkParent.Cast<Transform>().ToList();
                if (pieces.Count == 0 && now.Count > 0)
                {
                    Console.WriteLine($"Frame {frame}: road built");
                    now.ForEach(piece => Console.WriteLine("  " + Describe(piece)));
                }
                else if (!pieces.SequenceEqual(now))
                {
                    // Any change in membership or order counts. The frame number is converted to
                    // seconds at 60 a second, so frame 90 prints as 1.50s.
                    Console.WriteLine($"Frame {frame} ({frame / 60f:F2}s): recycled the oldest piece; spawned {Describe(now[now.Count - 1])}, after a connection at {Find(now[now.Count - 2], "Connection").position}");
                }
                // This frame's list becomes the baseline for the next frame's comparison.
                pieces = now;
            }

            // Scenery is counted as the direct children of each piece's Area object.
            Console.WriteLine($"After {frames} frames: {pieces.Count} pieces, {pieces.Sum(piece => Find(piece, "Area").childCount)} scenery objects");
            pieces.ForEach(piece => Console.WriteLine("  " + Describe(piece)));
        }

        /// <summary>
        /// Builds the road on a random provider, or on two stages when a stage 2 time is given.
        /// </summary>
        internal static GameObject Road(float distance, float speed, float? stage2Time)
        {
            // Each call makes a new inactive holder, so the prefabs of separate calls are never
            // shared.
            Transform assets = Assets();
            SpawnChunk shortPiece = Piece(assets, "Short", 10);
            SpawnChunk longPiece = Piece(assets, "Long", 25);

            var root = new GameObject("Highway");
            // The root stays inactive while the fields are filled, so no component wakes with
            // empty fields; SetActive(true) at the end wakes them all with everything in place.
            root.SetActive(false);
            SpawnGroup group = Scenery(root.transform, Child(assets, "Tree"), Child(assets, "Rock"));
            // With no stage 2 time, one random provider gets both pieces and the single scenery
            // group. With one, the first transition group uses only short pieces from the start,
            // and the second uses long pieces from StartTime = stage2Time.
            BaseSpawnGroupProvider provider = stage2Time == null
                ? Scene.Set(root.AddComponent<RandomSpawnGroupProvider>(), ("_chunks", new[] { shortPiece, longPiece }), ("_spawnGroups", new[] { group }))
                : Scene.Set(root.AddComponent<TransitionSpawnGroupProvider>(), ("_transitionGroups", new[]
                {
                    new TransitionSpawnGroupProvider.SpawnGroupTransitionGroup { Chunks = new[] { shortPiece }, Groups = new[] { group } },
                    new TransitionSpawnGroupProvider.SpawnGroupTransitionGroup { StartTime = stage2Time.Value, Chunks = new[] { longPiece }, Groups = new[] { group } },
                }));
            // The spawn marker sits at the root's origin and the despawn marker DISTANCE along X,
            // which are the positions Highway prints at the start.
            Scene.Set(root.AddComponent<SpawnController>(), ("_spawnGroupProvider", provider), ("_moveSpeed", speed),
                ("_spawnMarker", Child(root.transform, "Spawn").transform),
                ("_despawnMarker", Child(root.transform, "Despawn", new Vector3(distance, 0, 0)).transform));
            root.SetActive(true);
            return root;
        }

        private static string Describe(Transform piece)
        {
            return $"{piece.gameObject.name}: origin {Find(piece, "Origin").position}, connection {Find(piece, "Connection").position}, scenery {Find(piece, "Area").childCount}";
        }

        /// <summary>
        /// A piece prefab of the given length along its local Z, pivot in the middle, one area.
        /// </summary>
        internal static SpawnChunk Piece(Transform assets, string name, float length)
        {
            GameObject piece = Child(assets, name);
            // With SpawnArea's default cell spacing of 2, the 6-wide area has 3 columns and
            // length/2 rows, truncated. The 10 piece gets 5 rows (15 cells) and the 25 piece 12
            // rows (36 cells).
            var area = Scene.Set(Child(piece.transform, "Area").AddComponent<SpawnArea>(), ("_size", new Vector2(6, length)));
            // Origin and connection sit at -length/2 and +length/2 on local Z. For the 10 piece
            // that is z -5 and z 5, one full length apart.
            return Scene.Set(piece.AddComponent<SpawnChunk>(), ("_areas", new[] { area }),
                ("_originPoint", Child(piece.transform, "Origin", new Vector3(0, 0, -length / 2)).transform),
                ("_connectionPoint", Child(piece.transform, "Connection", new Vector3(0, 0, length / 2)).transform));
        }

        /// <summary>
        /// A group of two scenery prefabs and one empty entry.
        /// </summary>
        internal static SpawnGroup Scenery(Transform parent, GameObject tree, GameObject rock)
        {
            // The null entry is an item with no prefab. All three items share the same 0.8 to 1.2
            // scale range.
            var items = new[] { tree, rock, null }
                .Select(prefab => Scene.Set(new SpawnGroup.SpawnGroupItem(), ("_spwanObject", prefab), ("_scaleRange", new Vector2(0.8f, 1.2f))))
                .ToArray();
            // The group object goes under the given parent rather than under Assets, so it wakes
            // together with that root.
            return Scene.Set(Child(parent, "Scenery").AddComponent<SpawnGroup>(), ("_spawnableItems", items), ("_densityRange", new Vector2(0.3f, 0.6f)));
        }

        /// <summary>
        /// Refreshes twice, refreshes on the tester that lacks its area, then clears.
        /// </summary>
        private static void Tester()
        {
            (SpawnTester tester, SpawnTester unsetTester, Transform previews) = Preview();
            // Lists the objects directly under the temporary parent, with their world position and
            // X scale.
            Action<string> print = title =>
            {
                Console.WriteLine($"{title}: {previews.childCount} previews");
                foreach (Transform preview in previews)
                {
                    Console.WriteLine($"  {preview.gameObject.name} at {preview.position}, scale {preview.localScale.x:F2}");
                }
            };
            tester.RefreshArea();
            print("RefreshArea");
            // A second refresh on the same tester shows, through the count, whether the earlier
            // previews are replaced or added to.
            tester.RefreshArea();
            print("RefreshArea again");
            // This tester shares the group and the temporary parent but has no _area, so any
            // previews it leaves show up in the same list.
            unsetTester.RefreshArea();
            print("RefreshArea on a tester without its area");
            tester.ClearArea();
            print("ClearArea");
        }

        /// <summary>
        /// A tester with a group, an area and a temporary parent, and one that lacks its area; in
        /// the editor's case, nothing has woken and the objects stay inactive.
        /// </summary>
        internal static (SpawnTester tester, SpawnTester unsetTester, Transform previews) Preview()
        {
            Transform assets = Assets();
            var root = new GameObject("Preview");
            // The root is never activated here, so SpawnArea.Awake never runs. MaxCapacity stays
            // 0, and only the area's Debug methods work out its cells.
            root.SetActive(false);
            SpawnGroup group = Scenery(root.transform, Child(assets, "Tree"), Child(assets, "Rock"));
            // With the default spacing of 2, the 6 by 6 area has 3 by 3 cells whose centres lie at
            // local -2, 0 and 2. Around (5, 0, 0) that is world x 3, 5 and 7.
            var area = Scene.Set(Child(root.transform, "Area", new Vector3(5, 0, 0)).AddComponent<SpawnArea>(), ("_size", new Vector2(6, 6)));
            Transform previews = Child(root.transform, "Previews").transform;
            var tester = Scene.Set(root.AddComponent<SpawnTester>(), ("_group", group), ("_area", area), ("_tempParent", previews));
            // The second tester sits on its own child object, so the two testers are separate
            // components.
            var unsetTester = Scene.Set(Child(root.transform, "Tester without area").AddComponent<SpawnTester>(), ("_group", group), ("_tempParent", previews));
            return (tester, unsetTester, previews);
        }
    }
}
