/*
 * Builds 2D physics colliders for configured tilemaps. For each layer it destroys the previous
 * collider host and creates a child host with a static Rigidbody2D and a manually generated
 * CompositeCollider2D. It reads each occupied cell's sprite to choose either a box recipe or a
 * physics-shape recipe. Adjacent box cells with equal recipes are merged greedily into rectangles
 * that feed the composite. Shape cells get their own child objects. The composite outline is
 * generated once, after every box has been added.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Tilemap
{
    /// <summary>
    /// One entry per tilemap to process. hostObject is filled in by generation and holds the child
    /// GameObject that the colliders live on, so the next run or a clear can destroy it.
    /// </summary>
    [Serializable]
    public class TilemapColliderConfig
    {
        [Tooltip("The Tilemap to generate colliders for.")]
        public UnityEngine.Tilemaps.Tilemap tilemap;

        [Tooltip("Physics layer name for this tilemap's colliders.")]
        public string colliderLayer = "Default";

        [Tooltip("If enabled, the composite collider will act as a trigger.")]
        public bool isTrigger = false;

        /// <summary>
        /// Taken off each side of a box, so a 1-unit cell with 0.001 gives a 0.998 box. On a merged
        /// box, only the outer edges lose it.
        /// </summary>
        [Tooltip("Shrink each box inward to avoid float-precision seams.")]
        [Range(0f, 0.05f)]
        public float edgeShrink = 0.001f;

        [HideInInspector] public GameObject hostObject;
    }

    /// <summary>
    /// Collider recipe for one cell. Size and offset are in world units relative to the cell
    /// centre, and physicsShapes is filled only when ResolveColliderData picks the PhysicsShape
    /// strategy.
    /// </summary>
    internal readonly struct SpriteColliderData
    {
        public readonly Vector2 size;
        public readonly Vector2 offset;
        public readonly ColliderStrategy strategy;
        public readonly Vector2[][] physicsShapes;

        public SpriteColliderData(
            Vector2 size,
            Vector2 offset,
            ColliderStrategy strategy,
            Vector2[][] physicsShapes = null)
        {
            this.size = size;
            this.offset = offset;
            this.strategy = strategy;
            this.physicsShapes = physicsShapes;
        }

        /// <summary>
        /// Only Box cells with equal size and offset can share a merged rectangle. Neighbours whose
        /// sprites differ in size or pivot start separate boxes.
        /// </summary>
        public bool CanMergeWith(SpriteColliderData other)
            => strategy == ColliderStrategy.Box
            && other.strategy == ColliderStrategy.Box
            && size == other.size
            && offset == other.offset;
    }

    public class TilesetBoxColliderGenerator : MonoBehaviour
    {
        [Header("Tilemap Layers")]
        public List<TilemapColliderConfig> tilemapLayers = new List<TilemapColliderConfig>();

        /// <summary>
        /// Compared against the smaller cell axis. With 1x1 cells and 0.75, a sprite 0.5 units high
        /// counts as a sub-tile, while a full 1x1 sprite does not.
        /// </summary>
        [Header("Sub-tile Detection")]
        [Tooltip("A sprite whose shortest axis is this fraction of the " +
                 "cell size or smaller is treated as a sub-tile and gets " +
                 "its physics shape read from the sprite.")]
        [Range(0.5f, 0.99f)]
        public float subTileThreshold = 0.75f;

        /// <summary>
        /// The distance each of a shape's four points may lie from a corner of that shape's bounds,
        /// in the units the sprite's physics shape uses.
        /// </summary>
        [Tooltip("Sub-tile sprites whose physics shape is a near-perfect " +
                 "rectangle get a BoxCollider2D. Sprites that are more " +
                 "complex get a PolygonCollider2D.")]
        [Range(0f, 0.05f)]
        public float boxFitTolerance = 0.01f;

        private void Awake()
        {
            if (Application.isPlaying)
                GenerateAllColliders();
        }

        /// <summary>
        /// Processes layers in list order; each layer replaces only its own earlier colliders.
        /// </summary>
        public void GenerateAllColliders()
        {
            if (tilemapLayers == null || tilemapLayers.Count == 0)
            {
                Debug.LogWarning(
                    "[TilesetBoxColliderGenerator] No layers configured.");
                return;
            }
            foreach (TilemapColliderConfig cfg in tilemapLayers)
                GenerateForLayer(cfg);
        }

        public void ClearAllColliders()
        {
            foreach (TilemapColliderConfig cfg in tilemapLayers)
                ClearLayer(cfg);
        }

        /// <summary>
        /// Replaces one layer's colliders. It first collects a recipe for every occupied cell, then
        /// consumes those cells: shape cells one at a time, box cells as merged rectangles. Finally
        /// it builds the composite outline.
        /// </summary>
        private void GenerateForLayer(TilemapColliderConfig cfg)
        {
            if (cfg.tilemap == null)
            {
                Debug.LogWarning(
                    "[TilesetBoxColliderGenerator] " +
                    "Layer has no Tilemap — skipping.");
                return;
            }

            ClearLayer(cfg);

            GameObject host = new GameObject(
                "_Colliders_" + cfg.tilemap.name);
            host.transform.SetParent(transform, false);

            // NameToLayer returns -1 for an unknown name, and the host then goes on layer 0.
            int layerIndex = LayerMask.NameToLayer(cfg.colliderLayer);
            if (layerIndex < 0)
            {
                layerIndex = 0;
            }
            host.layer = layerIndex;

            // CompositeCollider2D needs a Rigidbody2D on the same object; Static keeps the
            // generated terrain fixed in place.
            Rigidbody2D boundingRb = host.AddComponent<Rigidbody2D>();
            boundingRb.bodyType = RigidbodyType2D.Static;
            boundingRb.simulated = true;

            CompositeCollider2D composite =
                host.AddComponent<CompositeCollider2D>();
            composite.geometryType =
                CompositeCollider2D.GeometryType.Polygons;
            // Manual generation means the outline is built only by the GenerateGeometry call,
            // after every box below has been added.
            composite.generationType =
                CompositeCollider2D.GenerationType.Manual;
            composite.isTrigger = cfg.isTrigger;

            // Stored here so that the next generation or ClearAllColliders destroys this host.
            cfg.hostObject = host;

            // ---- Step 1: Read every occupied tile ----

            BoundsInt bounds = cfg.tilemap.cellBounds;
            Vector3 cellSize = cfg.tilemap.cellSize;

            Dictionary<Vector2Int, SpriteColliderData> gridData =
                new Dictionary<Vector2Int, SpriteColliderData>();

            // Only z = 0 within cellBounds is scanned. Cells are keyed by 2D position so that
            // neighbours can be looked up by x and y.
            for (int x = bounds.xMin; x < bounds.xMax; x++)
                for (int y = bounds.yMin; y < bounds.yMax; y++)
                {
                    Vector3Int cellPos = new Vector3Int(x, y, 0);
                    if (!cfg.tilemap.HasTile(cellPos)) continue;

                    gridData[new Vector2Int(x, y)] =
                        ResolveColliderData(
                            cfg.tilemap, cellPos, cellSize, cfg.edgeShrink);
                }

            // ---- Step 2: Greedy rectangular merge ----

            HashSet<Vector2Int> processed = new HashSet<Vector2Int>();
            int totalBoxTiles = 0;
            int totalShapeTiles = 0;

            // Each unprocessed Box cell seeds a rectangle. It grows right along its row, then
            // upward one full row at a time, so the rectangles depend on which cell the
            // enumeration reaches first.
            foreach (KeyValuePair<Vector2Int, SpriteColliderData> kvp in gridData)
            {
                Vector2Int start = kvp.Key;
                SpriteColliderData fillData = kvp.Value;

                if (processed.Contains(start)) continue;

                int startX = start.x;
                int startY = start.y;

                if (fillData.strategy != ColliderStrategy.Box)
                {
                    // Sub-tile — emit a single BoxCollider2D or
                    // PolygonCollider2D and mark the cell processed.
                    processed.Add(start);
                    Vector3 tileCenter = cfg.tilemap.GetCellCenterWorld(
                        new Vector3Int(startX, startY, 0));
                    // A cell with a strategy other than Box, Polygon or PhysicsShape is marked
                    // processed but gets no collider.
                    if (fillData.strategy == ColliderStrategy.Polygon ||
                        fillData.strategy == ColliderStrategy.PhysicsShape)
                    {
                        PlaceShapeCollider(host, fillData, tileCenter,
                            cfg.isTrigger);
                        totalShapeTiles++;
                    }
                    continue;
                }

                // Expand right.
                int w = startX;
                // w ends on the last column that still matches; a missing, already used or
                // differing neighbour stops the growth.
                while (gridData.TryGetValue(
                    new Vector2Int(w + 1, startY), out SpriteColliderData rd)
                    && !processed.Contains(new Vector2Int(w + 1, startY))
                    && fillData.CanMergeWith(rd))
                    w++;

                // Expand up.
                int h = startY;
                // A row is added only if every cell from startX to w directly above matches, so
                // the shape stays a solid rectangle.
                bool canExpandUp = true;
                while (canExpandUp)
                {
                    for (int x = startX; x <= w; x++)
                    {
                        Vector2Int candidate = new Vector2Int(x, h + 1);
                        if (!gridData.TryGetValue(candidate, out SpriteColliderData candidateData)
                            || processed.Contains(candidate)
                            || !fillData.CanMergeWith(candidateData))
                        {
                            canExpandUp = false;
                            break;
                        }
                    }
                    if (canExpandUp) h++;
                }

                // Mark merged cells.
                for (int y = startY; y <= h; y++)
                    for (int x = startX; x <= w; x++)
                        processed.Add(new Vector2Int(x, y));

                // A run 3 cells wide and 2 high starting at (0,0) ends with w = 2 and h = 1,
                // giving a 3 by 2 rectangle.
                int mergedWidth = w - startX + 1;
                int mergedHeight = h - startY + 1;

                Vector3 bottomLeft = cfg.tilemap.GetCellCenterWorld(
                    new Vector3Int(startX, startY, 0));
                // Moving from the first cell's centre by half of (count − 1) cells lands on the
                // rectangle's centre. With one-unit cells, 3 columns add 1 on x and 2 rows add 0.5
                // on y, and the sprite offset is then added once.
                float worldX = bottomLeft.x
                    + ((mergedWidth - 1) * cellSize.x * 0.5f)
                    + fillData.offset.x;
                float worldY = bottomLeft.y
                    + ((mergedHeight - 1) * cellSize.y * 0.5f)
                    + fillData.offset.y;

                BoxCollider2D col = host.AddComponent<BoxCollider2D>();
                // The world point is converted to host-local space because collider offsets are
                // measured in the host's own transform; z is dropped when the result is stored as
                // a Vector2.
                col.offset = host.transform.InverseTransformPoint(
                    new Vector3(worldX, worldY, 0f));
                // Inner cells count at full cell size and the shrunken sprite size is added once.
                // Three one-unit cells with a 0.998 sprite size give 2.998.
                col.size = new Vector2(
                    (mergedWidth - 1) * cellSize.x + fillData.size.x,
                    (mergedHeight - 1) * cellSize.y + fillData.size.y);
                // Merge makes the box part of the composite, which fuses touching boxes into one
                // outline and applies the composite's trigger setting.
                col.compositeOperation =
                    Collider2D.CompositeOperation.Merge;

                // Counts cells, not colliders.
                totalBoxTiles += mergedWidth * mergedHeight;
            }

            composite.GenerateGeometry();

            Debug.Log(
                $"[TilesetBoxColliderGenerator] " +
                $"'{cfg.tilemap.name}' → " +
                $"{totalBoxTiles} tiles merged into boxes, " +
                $"{totalShapeTiles} polygon/shape tiles " +
                $"(layer: '{cfg.colliderLayer}').");
        }

        /// <summary>
        /// Gives one shape cell its own child object on the host's layer. It uses a polygon with
        /// one path per physics shape, or otherwise a box built from the stored size and offset.
        /// These colliders are not merged into the composite, so each one takes the trigger flag
        /// directly.
        /// </summary>
        private void PlaceShapeCollider(
            GameObject host,
            SpriteColliderData data,
            Vector3 cellWorldCenter,
            bool isTrigger)
        {
            GameObject tileObj = new GameObject("ShapeTile");
            tileObj.transform.SetParent(host.transform, false);
            // Parenting without keeping the world position and then setting the world position
            // places the object at the cell centre regardless of the host's transform.
            tileObj.transform.position = cellWorldCenter;
            tileObj.layer = host.layer;

            if (data.strategy == ColliderStrategy.PhysicsShape &&
                data.physicsShapes != null &&
                data.physicsShapes.Length > 0)
            {
                PolygonCollider2D poly =
                    tileObj.AddComponent<PolygonCollider2D>();
                poly.pathCount = data.physicsShapes.Length;
                poly.isTrigger = isTrigger;
                for (int i = 0; i < data.physicsShapes.Length; i++)
                    poly.SetPath(i, data.physicsShapes[i]);
                return;
            }

            // Fallback — bounding box of the physics shape.
            BoxCollider2D box = tileObj.AddComponent<BoxCollider2D>();
            box.size = data.size;
            box.offset = data.offset;
            box.isTrigger = isTrigger;
        }

        /// <summary>
        /// Derives one cell's recipe from its sprite's pixel size, pixels per unit, pivot and the
        /// cell's transform scale. Sub-tiles use the sprite's physics shapes when it has any; every
        /// other case produces a box of the sprite's scaled extents.
        /// </summary>
        private SpriteColliderData ResolveColliderData(
            UnityEngine.Tilemaps.Tilemap tilemap,
            Vector3Int cellPos,
            Vector3 cellSize,
            float edgeShrink)
        {
            Sprite sprite = GetSprite(tilemap.GetTile(cellPos));
            if (sprite == null || sprite.pixelsPerUnit <= 0f)
            {
                // With no readable sprite, the cell is treated as a full block; one-unit cells
                // with the default shrink give 0.998.
                return new SpriteColliderData(
                    new Vector2(
                        cellSize.x - edgeShrink * 2f,
                        cellSize.y - edgeShrink * 2f),
                    Vector2.zero,
                    ColliderStrategy.Box);
            }

            float ppu = sprite.pixelsPerUnit;
            Rect rect = sprite.rect;
            Matrix4x4 cellMatrix = tilemap.GetTransformMatrix(cellPos);
            Vector3 scale = cellMatrix.lossyScale;

            // Raw sprite extents at the cell.
            float fillW = rect.width / ppu * Mathf.Abs(scale.x);
            float fillH = rect.height / ppu * Mathf.Abs(scale.y);

            // Offset from the cell centre to the sprite's own rect
            // centre.
            float originX =
                (sprite.pivot.x - rect.width * 0.5f) / ppu
                * Mathf.Abs(scale.x);
            float originY =
                (sprite.pivot.y - rect.height * 0.5f) / ppu
                * Mathf.Abs(scale.y);
            // For a 16x16 rect with pivot (8, 0) at 16 pixels per unit, originY is -0.5 and the
            // offset is +0.5, meaning the rect centre sits half a unit above the pivot.
            Vector2 spriteOffset =
                new Vector2(-originX, -originY);

            float shortAxis = Mathf.Min(cellSize.x, cellSize.y);
            bool isSubTile =
                Mathf.Min(fillW, fillH) < shortAxis * subTileThreshold;

            if (isSubTile)
            {
                int shapeCount = sprite.GetPhysicsShapeCount();
                if (shapeCount > 0)
                {
                    Vector2[][] allShapes = new Vector2[shapeCount][];
                    // One scratch list is refilled for each shape and copied out with ToArray, so
                    // every stored shape is a separate array.
                    List<Vector2> scratch = new List<Vector2>();
                    for (int i = 0; i < shapeCount; i++)
                    {
                        scratch.Clear();
                        sprite.GetPhysicsShape(i, scratch);
                        allShapes[i] = scratch.ToArray();
                    }

                    // Single shape that spans the whole sprite's
                    // physics rect → promote to BoxCollider2D. This
                    // avoids relying on PolygonCollider2D's internal
                    // StayAPart seam detection, which can open up on
                    // long thin polygons like the Halfsteep ramp.
                    if (shapeCount == 1
                        && IsNearRectangle(allShapes[0], boxFitTolerance))
                    {
                        // The bounds of the physics shape give the box: their centre becomes the
                        // offset and their size loses the shrink on each side.
                        Bounds pb = PointsBounds(allShapes[0]);
                        return new SpriteColliderData(
                            new Vector2(
                                pb.size.x - edgeShrink * 2f,
                                pb.size.y - edgeShrink * 2f),
                            new Vector2(pb.center.x, pb.center.y),
                            ColliderStrategy.Box);
                    }

                    // The sprite's full extents and offset are kept alongside the shapes, for the
                    // box fallback in PlaceShapeCollider.
                    return new SpriteColliderData(
                        new Vector2(fillW, fillH),
                        spriteOffset,
                        ColliderStrategy.PhysicsShape,
                        allShapes);
                }

                // A sub-tile without a physics shape gets a box of its sprite extents.
                return new SpriteColliderData(
                    new Vector2(fillW - edgeShrink * 2f,
                                fillH - edgeShrink * 2f),
                    spriteOffset,
                    ColliderStrategy.Box);
            }

            // Full-size tiles also get a box of the sprite's scaled extents, so two cells merge
            // only when their sprites match in size and pivot.
            return new SpriteColliderData(
                new Vector2(fillW - edgeShrink * 2f,
                            fillH - edgeShrink * 2f),
                spriteOffset,
                ColliderStrategy.Box);
        }

        /// <summary>
        /// True only for exactly four points that each sit within tol of a different corner of
        /// their own bounds. The points (0,0), (1,0), (1,0.5) and (0,0.5) pass. A three-point ramp
        /// fails, and so does a four-point shape with a top point at (0.5,0.5), since it lies 0.5
        /// from the nearest corner.
        /// </summary>
        private static bool IsNearRectangle(Vector2[] pts, float tol)
        {
            if (pts == null || pts.Length != 4)
                return false;

            Bounds b = PointsBounds(pts);
            Vector2[] corners = new Vector2[]
            {
                new Vector2(b.min.x, b.min.y),
                new Vector2(b.max.x, b.min.y),
                new Vector2(b.max.x, b.max.y),
                new Vector2(b.min.x, b.max.y),
            };

            bool[] matched = new bool[4];
            foreach (Vector2 p in pts)
            {
                bool found = false;
                for (int i = 0; i < 4; i++)
                {
                    if (!matched[i]
                        && Vector2.Distance(p, corners[i]) <= tol)
                    {
                        matched[i] = true;
                        found = true;
                        break;
                    }
                }
                if (!found) return false;
            }
            return true;
        }

        /// <summary>
        /// Starts from the first point with zero size and grows to enclose the rest; callers here
        /// always pass four points.
        /// </summary>
        private static Bounds PointsBounds(Vector2[] pts)
        {
            Bounds b = new Bounds(pts[0], Vector3.zero);
            for (int i = 1; i < pts.Length; i++) b.Encapsulate(pts[i]);
            return b;
        }

        /// <summary>
        /// Plain Tiles give their sprite directly. Other tile types are searched by reflection for
        /// an instance field named "sprite", public or not; the result is null if no such field
        /// exists or it does not hold a Sprite.
        /// </summary>
        private static Sprite GetSprite(TileBase tileBase)
        {
            if (tileBase == null) return null;
            if (tileBase is Tile t) return t.sprite;
            return tileBase
                .GetType()
                .GetField("sprite",
                    BindingFlags.Public | BindingFlags.NonPublic |
                    BindingFlags.Instance)
                ?.GetValue(tileBase) as Sprite;
        }

        /// <summary>
        /// Destroys the host through the stored reference when there is one. Otherwise it looks for
        /// a direct child carrying the generated name, which covers a host whose reference was
        /// lost.
        /// </summary>
        private void ClearLayer(TilemapColliderConfig cfg)
        {
            if (cfg.hostObject != null)
            {
                DestroyObj(cfg.hostObject);
                cfg.hostObject = null;
                return;
            }

            if (cfg.tilemap != null)
            {
                Transform child = transform.Find(
                    "_Colliders_" + cfg.tilemap.name);
                if (child != null)
                    DestroyObj(child.gameObject);
            }
        }

        /// <summary>
        /// Destroy removes the object at the end of the frame, so an old host still exists while
        /// its replacement is being built.
        /// </summary>
        private void DestroyObj(GameObject go)
        {
            Destroy(go);
        }
    }
}
