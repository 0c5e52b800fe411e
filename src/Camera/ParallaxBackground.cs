/*
 * Scrolls background sprites by a fraction of the camera's per-frame movement, so that layers with
 * lower speeds appear farther away. On each LateUpdate, ParallaxBackground measures how far the
 * camera moved since the last frame, packs the vertical settings into a ParallaxBounds value, and
 * passes both to every ParallaxLayer's Tick. When tiling is on, a layer surrounds its sprite with
 * cloned tiles, and any tile that falls too far from the camera's track wraps to the opposite end.
 * Initialization can only run once a camera is known. It restores each layer to its first-recorded
 * pose before measuring the sprite and rebuilding the tiles.
 */
using System;
using UnityEngine;

namespace Camera
{
    /// <summary>
    /// Moves a set of background layers relative to the camera to create a parallax effect.
    /// Layers can tile horizontally and vertically so they never run out.
    ///
    /// VERTICAL BOUNDS (inside ParallaxLayer):
    ///   clampToFloor:   Lock Y when cameraPosition.y ≤ baseFloorY
    ///                   (has no effect when sinkToFloor = true)
    ///   sinkToFloor:    Slide down below sinkFloorY to hide bottom edge
    ///                   (takes priority over clampToFloor)
    ///   clampToCeiling: Lock Y when cameraPosition.y ≥ ceilingY
    ///   spriteBottomY:  World-space Y of the sprite's bottom edge (authored pose).
    ///                   Leave at 0 to estimate from Renderer.
    /// </summary>
    public class ParallaxBackground : MonoBehaviour
    {
        [Header("Camera")]

        [Tooltip("Tag used to locate the camera when cameraTarget is not assigned.")]
        public string cameraTag = "MainCamera";

        /// <summary>
        /// If this is left empty, ResolveCamera first tries the object carrying cameraTag, provided
        /// it also has a Camera component, and then falls back to Camera.main. A reference that is
        /// already set is kept as it is.
        /// </summary>
        [Tooltip("Drag your camera Transform here. Auto-found by tag if left empty.")]
        public Transform cameraTarget;

        [Header("Layers")]

        [Tooltip("One entry per background sprite, ordered back-to-front.")]
        public ParallaxLayer[] layers;
        [Header("Vertical Bounds")]
        [Tooltip("Enable vertical-follow behaviour. Layers with 'Follow Vertical' checked scroll vertically only when the camera is outside the threshold band.")]
        public bool enableVerticalFollow = false;

        [Tooltip("World-space Y band for vertical follow. Layers stay Y-locked inside [followFloorThresholdY … followCeilingThresholdY] and scroll outside it.")]
        public float followCeilingThresholdY = 5f;
        /// <summary>
        /// Lower edge of the follow band. While the camera's Y lies between this value and
        /// followCeilingThresholdY, with both ends included, followVertical layers get zero
        /// vertical movement.
        /// </summary>
        public float followFloorThresholdY   = -3f;

        [Tooltip("World-space Y. Layers with 'Clamp To Floor' stop scrolling down when the camera is at or below this line.")]
        public float baseFloorY = -5f;

        [Tooltip("World-space Y. Layers with 'Clamp To Ceiling' stop scrolling up when the camera is at or above this line.")]
        public float ceilingY = 10f;

        [Tooltip("World-space Y. Layers with 'Sink To Floor' slide down below this line to hide their bottom edge. speedY must be 0 on those layers.")]
        public float sinkFloorY = -3f;

        /// <summary>
        /// Example: with sinkFloorY = -3, sinkRate = 0.5 and the camera at -7, the layer sits 2
        /// units below its recorded origin Y.
        /// </summary>
        [Tooltip("World units the layer sinks per world unit the camera descends below sinkFloorY. 1.0 = layer bottom tracks camera bottom exactly.")]
        [Min(0f)]
        public float sinkRate = 1f;

        // ── internal state ────────────────────────────────────────────────────
        private Vector3 _prevCamPos;
        /// <summary>
        /// Stays false until Initialize has built every layer's tiles. LateUpdate uses it to
        /// initialize lazily, and it is cleared when the camera is lost so that layers are rebuilt
        /// once a camera is found again.
        /// </summary>
        private bool    _initialized;

        // ── Unity lifecycle ───────────────────────────────────────────────────

        private void Start()
        {
            // With no camera assigned yet, initialization is left to LateUpdate, which searches
            // for a camera every frame until one turns up.
            if (cameraTarget != null)
                Initialize();
        }

        private void LateUpdate()
        {
            // The lazy path covers a camera that did not exist at Start, and also a reset after
            // the camera was lost.
            if (!_initialized)
            {
                ResolveCamera();
                if (cameraTarget == null) return;
                Initialize();
            }

            // Unity's overloaded null check also catches a camera whose object was destroyed. In
            // that case a replacement is looked up without rebuilding the layers, and if none is
            // found the component waits uninitialized.
            if (cameraTarget == null)
            {
                ResolveCamera();
                if (cameraTarget == null) { _initialized = false; return; }
            }

            // Right after Initialize this delta is zero, because Initialize set _prevCamPos to the
            // camera's position.
            Vector3 delta      = cameraTarget.position - _prevCamPos;
            Vector3 camPos     = cameraTarget.position;

            // Floor, ceiling and sink are always enabled here, and each layer's own flags decide
            // whether they apply to it. Only vertical follow has a global switch.
            ParallaxBounds bounds = new ParallaxBounds
            {
                floorY                 = baseFloorY,
                useFloor               = true,
                ceilingY               = ceilingY,
                useCeiling             = true,
                sinkFloorY             = sinkFloorY,
                useSink                = true,
                sinkRate               = sinkRate,
                useVerticalFollow      = enableVerticalFollow,
                followCeilingThresholdY = followCeilingThresholdY,
                followFloorThresholdY   = followFloorThresholdY,
            };

            // Every layer receives the same delta and bounds, and each one applies its own speed
            // factors.
            foreach (ParallaxLayer l in layers)
                l.Tick(delta, camPos, bounds);

            // Storing the position after ticking makes the next frame's delta cover exactly one
            // frame of camera movement.
            _prevCamPos = camPos;
        }

        // ── public API ────────────────────────────────────────────────────────

        public void Reinitialize()
        {
            // An assigned camera is reused, so a search only happens when cameraTarget is null.
            ResolveCamera();
            if (cameraTarget == null)
            {
                Debug.LogWarning("[ParallaxBackground] Reinitialize: no camera found.", this);
                return;
            }
            Initialize();
        }

        // ── private helpers ───────────────────────────────────────────────────

        private void Initialize()
        {
            // Cleanup must run before Init. It destroys the old clones and moves the sprite back
            // to its first-recorded origin, so Init measures and tiles from the authored position
            // instead of from wherever scrolling left the sprite.
            foreach (ParallaxLayer l in layers)
            {
                l.Cleanup();
                l.Init(cameraTarget);
            }
            _prevCamPos  = cameraTarget.position;
            _initialized = true;
        }

        private void ResolveCamera()
        {
            if (cameraTarget != null) return;

            // FindWithTag returns a single tagged object. If that object has no Camera component,
            // the tag result is ignored.
            GameObject go = GameObject.FindWithTag(cameraTag);
            if (go != null)
            {
                UnityEngine.Camera cam = go.GetComponent<UnityEngine.Camera>();
                if (cam != null) cameraTarget = cam.transform;
            }
            // Camera.main itself looks up the MainCamera tag, so this fallback matters when
            // cameraTag has been changed.
            if (cameraTarget == null)
                cameraTarget = UnityEngine.Camera.main?.transform;
        }
    }

    // ── ParallaxLayer — passive state container + camera-math controller ────

    [Serializable]
    public class ParallaxLayer
    {
        // ── inspector fields ──────────────────────────────────────────────────

        [Tooltip("Friendly label shown in the Inspector list (e.g. 'Sky', 'Mountains', 'Trees').")]
        public string label = "Layer";

        [Tooltip("The background sprite Transform for this layer.")]
        public Transform layerTransform;

        [Space(4)]
        [Tooltip("Horizontal scroll speed relative to the camera.\n" +
                 "  0.0 = pinned to world  |  1.0 = locked to camera (no parallax)\n" +
                 "Suggested back→front: 0.05 / 0.1 / 0.2 / 0.35 / 0.55 / 0.75")]
        [Range(0f, 1f)] public float speedX = 0.3f;

        /// <summary>
        /// This also scales the vertical delta that passes through the follow band. Sinking layers
        /// ignore it, because their Y is set absolutely.
        /// </summary>
        [Tooltip("Vertical scroll speed.  Keep at 0 for flat 2-D games. Raise slightly (0.05–0.2) for layers that should drift vertically.")]
        [Range(0f, 1f)] public float speedY = 0f;

        [Space(4)]
        [Tooltip("Tile this layer horizontally so it never runs out. Sprite width is detected automatically.")]
        public bool infiniteScrollX = true;

        [Tooltip("Tile this layer vertically (rare — vertically scrolling stages).")]
        public bool infiniteScrollY = false;

        [Space(6)]
        [Header("Vertical Boundaries")]

        [Tooltip("Lock Y when the camera is at or below baseFloorY. Has no effect when Sink To Floor is also active.")]
        public bool clampToFloor = false;

        [Space(2)]
        [Tooltip("Lock Y when the camera is at or above ceilingY.")]
        public bool clampToCeiling = false;

        [Space(2)]
        [Tooltip("Y-locked layers (speedY = 0) slide down below sinkFloorY to hide their bottom edge. Takes priority over Clamp To Floor on the same layer.")]
        public bool sinkToFloor = false;

        /// <summary>
        /// A value of exactly 0 counts as unset, so a bottom edge that really sits at Y = 0 is
        /// replaced by the Renderer estimate.
        /// </summary>
        [Tooltip("World-space Y of this sprite's bottom edge (authored pose). Leave at 0 to estimate from Renderer bounds.")]
        public float spriteBottomY = 0f;

        [Space(2)]
        [Tooltip("Scroll vertically when the camera exits the follow threshold band (followFloorThresholdY … followCeilingThresholdY). Y-locked inside the band.")]
        public bool followVertical = false;

        // ── internal state ────────────────────────────────────────────────────

        private Transform[,]   _grid;
        /// <summary>
        /// _gridCols and _gridRows are 2 on a tiled axis and 0 otherwise. The grid is
        /// (2*_gridCols+1) by (2*_gridRows+1), which gives 5 tiles on a tiled axis and 1 on an
        /// untiled one, with the original sprite at the center index.
        /// </summary>
        private int  _gridCols;
        private int  _gridRows;
        private float  _tileW;
        private float  _tileH;
        /// <summary>
        /// The pose is recorded on the first Init only. Cleanup restores it, and sinking is
        /// measured from its Y.
        /// </summary>
        private Vector3 _origin;
        private bool   _originSet;
        /// <summary>
        /// Starts at the sprite's position and then moves by the camera's full, unscaled delta, so
        /// it follows the camera's travel. Tiles wrap around this point.
        /// </summary>
        private float  _centerX;
        private float  _centerY;
        /// <summary>
        /// NaN means no lock is held. A number is the Y captured on entering the floor or ceiling
        /// zone.
        /// </summary>
        private float  _lockedFloorY   = float.NaN;
        private float  _lockedCeilingY = float.NaN;
        private float  _spriteBottomWorld;

        // ── public API ────────────────────────────────────────────────────────

        public void Init(Transform camera)
        {
            if (layerTransform == null) return;

            // Only the first Init records the origin. Later calls come after Cleanup, which has
            // already moved the sprite back to it.
            if (!_originSet) { _origin = layerTransform.position; _originSet = true; }

            MeasureSprite();

            // Example: a sprite centered at Y = 2 with a measured height of 4 gives a bottom edge
            // of 0.
            _spriteBottomWorld = spriteBottomY != 0f
                ? spriteBottomY
                : layerTransform.position.y - _tileH * 0.5f;

            _lockedFloorY   = float.NaN;
            _lockedCeilingY = float.NaN;

            // A tiled axis needs a measured size. If no Renderer was found on the first Init, the
            // size stays 0 and that axis is left untiled.
            _gridCols = (infiniteScrollX && _tileW > 0f) ? 2 : 0;
            _gridRows = (infiniteScrollY && _tileH > 0f) ? 2 : 0;

            _centerX = layerTransform.position.x;
            _centerY = layerTransform.position.y;

            // A grid is always built, even a 1x1 grid holding only the sprite, so after Init the
            // Tick method takes the grid path.
            BuildGrid();
        }

        public void Cleanup()
        {
            if (layerTransform == null) return;
            DestroyGridClones();
            _grid = null;
            // Putting the sprite back at its first-recorded pose lets a later Init re-tile from
            // there.
            if (_originSet) layerTransform.position = _origin;
        }

        public void Tick(Vector3 cameraDelta, Vector3 cameraPos, ParallaxBounds b)
        {
            if (layerTransform == null) return;

            // A speedX of 0 leaves the layer fixed in the world, and 1 moves it exactly with the
            // camera.
            float dX = cameraDelta.x * speedX;
            // The returned value may be zero, and ResolveVerticalDelta may already have set an
            // absolute Y, depending on the layer's bounds flags.
            float dY = ResolveVerticalDelta(cameraDelta.y, cameraPos, b);

            Vector3 moveDelta = new Vector3(dX, dY, 0f);

            if (_grid != null)
            {
                int cols = 2 * _gridCols + 1;
                int rows = 2 * _gridRows + 1;
                for (int c = 0; c < cols; c++)
                    for (int r = 0; r < rows; r++)
                        if (_grid[c, r] != null)
                            _grid[c, r].position += moveDelta;
            }
            else
            {
                layerTransform.position += moveDelta;
            }

            // The center advances by the unscaled delta because wrapping is judged against the
            // camera's travel, not the layer's.
            _centerX += cameraDelta.x;
            _centerY += cameraDelta.y;

            if (_grid != null)
            {
                // A tile wraps once it is more than halfW plus half a tile from the center, and it
                // jumps by the full grid span to the opposite end. Example: _tileW = 10 with 5
                // columns gives halfW = 20, a limit of 25 and a span of 50, so a tile at center -
                // 26 moves to center + 24.
                float halfW = _gridCols * _tileW;
                float halfH = _gridRows * _tileH;
                int cols = 2 * _gridCols + 1;
                int rows = 2 * _gridRows + 1;

                for (int c = 0; c < cols; c++)
                    for (int r = 0; r < rows; r++)
                    {
                        Transform clone = _grid[c, r];
                        if (clone == null) continue;

                        Vector3 wrap   = clone.position;
                        bool    moved  = false;

                        if (_gridCols > 0)
                        {
                            float span = (2 * _gridCols + 1) * _tileW;
                            if (wrap.x < _centerX - halfW - _tileW * 0.5f) { wrap.x += span; moved = true; }
                            else if (wrap.x > _centerX + halfW + _tileW * 0.5f) { wrap.x -= span; moved = true; }
                        }
                        if (_gridRows > 0)
                        {
                            float span = (2 * _gridRows + 1) * _tileH;
                            if (wrap.y < _centerY - halfH - _tileH * 0.5f) { wrap.y += span; moved = true; }
                            else if (wrap.y > _centerY + halfH + _tileH * 0.5f) { wrap.y -= span; moved = true; }
                        }
                        if (moved) clone.position = wrap;
                    }
            }
        }

        // ── private helpers ───────────────────────────────────────────────────

        private float ResolveVerticalDelta(float rawDY, Vector3 cameraPos, ParallaxBounds b)
        {
            // The rules are checked in priority order: floor lock, ceiling lock, sink, then the
            // follow band. The first rule that applies decides the result.
            float effectiveDY = rawDY * speedY;

            // Vertically tiled layers ignore every bound and simply scroll at speedY.
            if (_gridRows > 0) return effectiveDY;

            // Floor lock
            if (b.useFloor && clampToFloor && !sinkToFloor && cameraPos.y <= b.floorY)
            {
                // The Y is captured only on the first frame in the zone. It is then re-applied
                // every frame, so the layer holds still while the camera stays at or below the
                // floor.
                if (float.IsNaN(_lockedFloorY)) _lockedFloorY = GetCurrentY();
                SetAllY(_lockedFloorY);
                // Entering one lock drops the other, so re-entering a zone captures a fresh Y.
                _lockedCeilingY = float.NaN;
                return 0f;
            }
            // Leaving the floor zone releases the lock, so the next entry recaptures the current
            // Y.
            if (!sinkToFloor) _lockedFloorY = float.NaN;

            // Ceiling lock
            if (b.useCeiling && clampToCeiling && !sinkToFloor && cameraPos.y >= b.ceilingY)
            {
                if (float.IsNaN(_lockedCeilingY)) _lockedCeilingY = GetCurrentY();
                SetAllY(_lockedCeilingY);
                _lockedFloorY = float.NaN;
                return 0f;
            }
            if (!sinkToFloor) _lockedCeilingY = float.NaN;

            // Sink
            if (b.useSink && sinkToFloor && cameraPos.y < b.sinkFloorY)
            {
                float camOffset = b.sinkFloorY - cameraPos.y;
                // The sink position is absolute, not incremental. Example: origin Y 0, sinkFloorY
                // -3, camera at -5 and sinkRate 1 put the layer at -2.
                SetAllY(_origin.y - camOffset * b.sinkRate);
                return 0f;
            }

            // Band-gated vertical follow
            if (b.useVerticalFollow && followVertical)
            {
                // Outside the band, the scaled delta passes through to the return below. The floor
                // and ceiling locks above still take precedence.
                bool aboveCeiling = cameraPos.y > b.followCeilingThresholdY;
                bool belowFloor   = cameraPos.y < b.followFloorThresholdY;
                if (!aboveCeiling && !belowFloor) return 0f;
            }

            return effectiveDY;
        }

        private float GetCurrentY()
        {
            // Only layers without vertical tiling reach the locks, and all of their tiles share
            // one Y, so the first non-null tile stands for the whole layer.
            if (_grid != null)
            {
                int cols = 2 * _gridCols + 1, rows = 2 * _gridRows + 1;
                for (int c = 0; c < cols; c++)
                    for (int r = 0; r < rows; r++)
                        if (_grid[c, r] != null) return _grid[c, r].position.y;
            }
            return layerTransform != null ? layerTransform.position.y : 0f;
        }

        private void SetAllY(float y)
        {
            if (_grid != null)
            {
                int cols = 2 * _gridCols + 1, rows = 2 * _gridRows + 1;
                for (int c = 0; c < cols; c++)
                    for (int r = 0; r < rows; r++)
                    {
                        if (_grid[c, r] == null) continue;
                        Vector3 p = _grid[c, r].position;
                        _grid[c, r].position = new Vector3(p.x, y, p.z);
                    }
            }
            else if (layerTransform != null)
            {
                Vector3 p = layerTransform.position;
                layerTransform.position = new Vector3(p.x, y, p.z);
            }
            // _centerY is also reset here. Wrapping only reads it on vertically tiled layers.
            _centerY = y;
        }

        private void BuildGrid()
        {
            // Clones are placed relative to the sprite's current position. The center cell
            // (_gridCols, _gridRows) reuses the sprite itself instead of a copy, and the other
            // cells are instantiated under the same parent.
            int cols = 2 * _gridCols + 1, rows = 2 * _gridRows + 1;
            _grid = new Transform[cols, rows];
            Vector3 origin = layerTransform.position;

            for (int c = 0; c < cols; c++)
                for (int r = 0; r < rows; r++)
                {
                    Transform t = (c == _gridCols && r == _gridRows)
                        ? layerTransform
                        : UnityEngine.Object.Instantiate(layerTransform.gameObject, layerTransform.parent).transform;

                    float offsetX = (c - _gridCols) * _tileW;
                    float offsetY = (r - _gridRows) * _tileH;
                    t.position = origin + new Vector3(offsetX, offsetY, 0f);
                    // The center sprite is renamed as well, using its own current name as the
                    // base.
                    t.name     = layerTransform.name + $"_g{c}x{r}";
                    _grid[c, r] = t;
                }
        }

        private void DestroyGridClones()
        {
            if (_grid == null) return;
            int cols = 2 * _gridCols + 1, rows = 2 * _gridRows + 1;
            for (int c = 0; c < cols; c++)
                for (int r = 0; r < rows; r++)
                {
                    Transform t = _grid[c, r];
                    // The original sprite is skipped, so only clones are destroyed. Unity's
                    // Destroy takes effect at the end of the frame.
                    if (t != null && t != layerTransform)
                        UnityEngine.Object.Destroy(t.gameObject);
                }
        }

        private void MeasureSprite()
        {
            if (layerTransform == null) return;
            Renderer r = layerTransform.GetComponent<Renderer>();
            // Renderer.bounds are in world space, so the tile size already includes the sprite's
            // scale. Without a Renderer, the previous sizes are kept.
            if (r != null) { _tileW = r.bounds.size.x; _tileH = r.bounds.size.y; }
        }
    }

    // ── ParallaxBounds — per‑frame data bag passed to each layer ──────────

    public struct ParallaxBounds
    {
        /// <summary>
        /// Each use flag enables the value next to it. Because this is a struct, every Tick call
        /// receives its own copy.
        /// </summary>
        public float floorY;
        public bool  useFloor;
        public float ceilingY;
        public bool  useCeiling;
        public float sinkFloorY;
        public bool  useSink;
        public float sinkRate;
        public bool  useVerticalFollow;
        public float followCeilingThresholdY;
        public float followFloorThresholdY;
    }
}
