// Stand-in for Unity's tilemaps: a Tilemap keeps its tiles by cell, with a cell size; tiles have
// no transform of their own. TilemapRenderer draws nothing; its bounds are those of the tiles.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Tilemaps
{
    public class TileBase : ScriptableObject { }

    public class Tile : TileBase
    {
        public Sprite sprite;
    }

    public class Tilemap : Component
    {
        private readonly Dictionary<Vector3Int, TileBase> _tiles = new Dictionary<Vector3Int, TileBase>();

        public Vector3 cellSize { get; set; } = new Vector3(1f, 1f, 0f);

        public BoundsInt cellBounds
        {
            get
            {
                // Bounds are worked out again from the current tiles on each read, so they shrink
                // when tiles are removed; Unity's cellBounds keeps its size until CompressBounds.
                if (_tiles.Count == 0) return new BoundsInt();
                int xMin = _tiles.Keys.Min(c => c.x), yMin = _tiles.Keys.Min(c => c.y);
                int xMax = _tiles.Keys.Max(c => c.x), yMax = _tiles.Keys.Max(c => c.y);
                return new BoundsInt(new Vector3Int(xMin, yMin, 0), new Vector3Int(xMax - xMin + 1, yMax - yMin + 1, 1));
            }
        }

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) _tiles.Remove(position);
            else _tiles[position] = tile;
        }

        public TileBase GetTile(Vector3Int position) => _tiles.TryGetValue(position, out TileBase tile) ? tile : null;

        public bool HasTile(Vector3Int position) => _tiles.ContainsKey(position);

        /// <summary>
        /// Always identity in this stub; Unity returns the matrix set for that cell's tile.
        /// </summary>
        public Matrix4x4 GetTransformMatrix(Vector3Int position) => Matrix4x4.identity;

        public Vector3 GetCellCenterWorld(Vector3Int position)
            => transform.TransformPoint(new Vector3((position.x + 0.5f) * cellSize.x, (position.y + 0.5f) * cellSize.y, 0f));
    }

    public class TilemapRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                Tilemap tilemap = GetComponent<Tilemap>();
                if (tilemap == null) return base.bounds;
                BoundsInt cells = tilemap.cellBounds;
                if (cells.size.x == 0) return base.bounds;
                var box = new Bounds(tilemap.transform.TransformPoint(Vector3.Scale(new Vector3(cells.xMin, cells.yMin, 0f), tilemap.cellSize)), Vector3.zero);
                box.Encapsulate(tilemap.transform.TransformPoint(Vector3.Scale(new Vector3(cells.xMax, cells.yMax, 0f), tilemap.cellSize)));
                return box;
            }
        }
    }
}
