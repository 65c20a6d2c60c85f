// Stand-in for the rect grid library (Gamelogic.Grids): points and grids of square cells, the
// map between points and world positions, a builder that makes the cells from a prefab, and the
// path and range searches over the grid (4 neighbours a cell).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Gamelogic.Grids {

    public interface IGridPoint<TPoint> {
        int DistanceFrom(TPoint other);
    }

    public struct RectPoint : IGridPoint<RectPoint>, IEquatable<RectPoint> {
        public readonly int X, Y;

        public RectPoint(int x, int y) { X = x; Y = y; }

        /// <summary>Grid steps between the two points.</summary>
        public int DistanceFrom(RectPoint other) => Math.Abs(X - other.X) + Math.Abs(Y - other.Y);

        public bool Equals(RectPoint other) => X == other.X && Y == other.Y;
        public override bool Equals(object o) => o is RectPoint p && Equals(p);
        public override int GetHashCode() => HashCode.Combine(X, Y);
        public static bool operator ==(RectPoint a, RectPoint b) => a.Equals(b);
        public static bool operator !=(RectPoint a, RectPoint b) => !a.Equals(b);
        public override string ToString() => $"({X}, {Y})";
    }

    public interface IGrid<TCell, TPoint> : IEnumerable<TPoint> {
        TCell this[TPoint point] { get; }
        bool Contains(TPoint point);
        IEnumerable<TPoint> GetNeighbors(TPoint point);
    }

    public class RectGrid<TCell> : IGrid<TCell, RectPoint> {
        readonly TCell[,] cells;

        public RectGrid(int width, int height) { cells = new TCell[width, height]; }

        public int Width => cells.GetLength(0);
        public int Height => cells.GetLength(1);

        /// <summary>The cell at the point; none outside the grid.</summary>
        public TCell this[RectPoint point] {
            get => Contains(point) ? cells[point.X, point.Y] : default;
            set => cells[point.X, point.Y] = value;
        }

        public bool Contains(RectPoint point) => point.X >= 0 && point.Y >= 0 && point.X < Width && point.Y < Height;

        public IEnumerable<RectPoint> GetNeighbors(RectPoint point) =>
            new[] { new RectPoint(point.X + 1, point.Y), new RectPoint(point.X - 1, point.Y), new RectPoint(point.X, point.Y + 1), new RectPoint(point.X, point.Y - 1) }.Where(Contains);

        /// <summary>The same cells, seen as another cell type.</summary>
        public RectGrid<TNewCell> CastValues<TNewCell, TNewPoint>() where TNewCell : class {
            var grid = new RectGrid<TNewCell>(Width, Height);
            foreach (var p in this) grid[p] = this[p] as TNewCell;
            return grid;
        }

        public IEnumerator<RectPoint> GetEnumerator() {
            for (int y = 0; y < Height; y++) for (int x = 0; x < Width; x++) yield return new RectPoint(x, y);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Cell centres in the grid object's space, the grid centred on its origin.</summary>
    public class RectMap {
        readonly float cellSize;
        readonly Vector2 offset;

        public RectMap(float cellSize, int width, int height) {
            this.cellSize = cellSize;
            offset = new Vector2((width - 1) / 2f, (height - 1) / 2f);
        }

        public Vector3 this[RectPoint point] => new Vector3((point.X - offset.x) * cellSize, (point.Y - offset.y) * cellSize, 0f);

        /// <summary>The point of the cell that holds the position.</summary>
        public RectPoint this[Vector3 position] => new RectPoint((int)Math.Floor(position.x / cellSize + offset.x + 0.5f), (int)Math.Floor(position.y / cellSize + offset.y + 0.5f));
    }

    public class GridBehaviour<TPoint> : MonoBehaviour {
        public RectGrid<MonoBehaviour> Grid;
        public RectMap Map;

        /// <summary>Called by the builder once the cells exist.</summary>
        public virtual void InitGrid() { }
    }

    /// <summary>Makes Width by Height cells from the cell prefab under its object, then calls the grid's InitGrid.</summary>
    public class RectTileGridBuilder : MonoBehaviour {
        public Transform CellPrefab;
        public int Width = 1, Height = 1;
        public float CellSize = 1f;

        void Start() {
            var behaviour = GetComponent<GridBehaviour<RectPoint>>();
            behaviour.Grid = new RectGrid<MonoBehaviour>(Width, Height);
            behaviour.Map = new RectMap(CellSize, Width, Height);
            foreach (var point in behaviour.Grid) {
                var cell = Instantiate(CellPrefab);
                cell.name = "Cell " + point;
                cell.SetParent(transform, false);
                cell.localPosition = behaviour.Map[point];
                behaviour.Grid[point] = cell.GetComponent<MonoBehaviour>();
            }
            behaviour.InitGrid();
        }
    }

    public static class GridBuilderUtils {
        /// <summary>The screen position, through the main camera, in the grid object's space.</summary>
        public static Vector3 ScreenToWorld(GameObject root, Vector3 screenPosition) =>
            Camera.main.ScreenToWorldPoint(screenPosition) - root.transform.position;
    }

    public static class Algorithms {
        public static IEnumerable<TPoint> AStar<TCell, TPoint>(IGrid<TCell, TPoint> grid, TPoint start, TPoint goal) where TPoint : IGridPoint<TPoint> =>
            AStar(grid, start, goal, (p, q) => p.DistanceFrom(q), c => true, (p, q) => 1f);

        /// <summary>The cheapest path over accessible cells, start and goal included; null where there is none.</summary>
        public static IEnumerable<TPoint> AStar<TCell, TPoint>(IGrid<TCell, TPoint> grid, TPoint start, TPoint goal,
            Func<TPoint, TPoint, float> heuristicCostEstimate, Func<TCell, bool> isAccessible, Func<TPoint, TPoint, float> neighborToNeighborCost) where TPoint : IGridPoint<TPoint> {
            var cost = new Dictionary<TPoint, float> { [start] = 0f };
            var cameFrom = new Dictionary<TPoint, TPoint>();
            var open = new PriorityQueue<TPoint, float>();
            open.Enqueue(start, heuristicCostEstimate(start, goal));
            while (open.TryDequeue(out var current, out _)) {
                if (current.Equals(goal)) {
                    var path = new List<TPoint> { current };
                    while (cameFrom.TryGetValue(current, out current)) path.Insert(0, current);
                    return path;
                }
                foreach (var next in grid.GetNeighbors(current).Where(n => isAccessible(grid[n]))) {
                    float c = cost[current] + neighborToNeighborCost(current, next);
                    if (cost.TryGetValue(next, out var known) && known <= c) continue;
                    cost[next] = c;
                    cameFrom[next] = current;
                    open.Enqueue(next, c + heuristicCostEstimate(next, goal));
                }
            }
            return null;
        }

        /// <summary>The points that cost at most moveRange to reach over accessible cells, start included.</summary>
        public static IEnumerable<TPoint> GetPointsInRange<TCell, TPoint>(IGrid<TCell, TPoint> grid, TPoint start,
            Func<TCell, bool> isAccessible, Func<TPoint, TPoint, float> getCellMoveCost, float moveRange) {
            var cost = new Dictionary<TPoint, float> { [start] = 0f };
            var open = new PriorityQueue<TPoint, float>();
            open.Enqueue(start, 0f);
            while (open.TryDequeue(out var current, out var reached)) {
                if (reached > cost[current]) continue;
                foreach (var next in grid.GetNeighbors(current).Where(n => isAccessible(grid[n]))) {
                    float c = reached + getCellMoveCost(current, next);
                    if (c > moveRange || cost.TryGetValue(next, out var known) && known <= c) continue;
                    cost[next] = c;
                    open.Enqueue(next, c);
                }
            }
            return cost.Keys;
        }
    }
}
