using System;
using System.Collections.Generic;

// A* over the tiles in the cubes' ranges. path holds the tiles from start to end, or stays null when there is no route.
public class Path_AStar
{
	public Queue<Tile> path;

	public Path_AStar(Enemy enemy, Level level, Tile start, Tile end)
	{
		if (enemy.TileGraph == null)
		{
			enemy.TileGraph = new Path_TileGraph(TileDistanceController.Instance.GetAllTiles().ToArray());
		}
		Dictionary<Tile, Path_Node<Tile>> nodes = enemy.TileGraph.nodes;
		if (!nodes.ContainsKey(start) || !nodes.ContainsKey(end)) return;

		Path_Node<Tile> goal = nodes[end];
		Dictionary<Path_Node<Tile>, Path_Node<Tile>> cameFrom = new Dictionary<Path_Node<Tile>, Path_Node<Tile>>();
		Dictionary<Path_Node<Tile>, float> gScore = new Dictionary<Path_Node<Tile>, float>();
		PriorityQueue<Path_Node<Tile>, float> open = new PriorityQueue<Path_Node<Tile>, float>();
		gScore[nodes[start]] = 0;
		open.Enqueue(nodes[start], Distance(start, end));

		Path_Node<Tile> current;
		float f;
		while (open.TryDequeue(out current, out f))
		{
			if (current == goal)
			{
				List<Tile> tiles = new List<Tile> { end };
				while (cameFrom.TryGetValue(current, out current))
				{
					tiles.Add(current.data);
				}
				tiles.Reverse();
				path = new Queue<Tile>(tiles);
				return;
			}
			foreach (Path_Edge<Tile> e in current.edges)
			{
				if (e.node == null) continue;
				float g = gScore[current] + e.cost;
				float old;
				if (gScore.TryGetValue(e.node, out old) && old <= g) continue;
				gScore[e.node] = g;
				cameFrom[e.node] = current;
				open.Enqueue(e.node, g + Distance(e.node.data, end));
			}
		}
	}

	static float Distance(Tile a, Tile b)
	{
		return Math.Abs(a.X - b.X) + Math.Abs(a.Z - b.Z);
	}

	// The next tile along the path, the start first; null once it is used up. Enemy also keeps a failed search, so no path gives null too.
	public Tile GetNextTile()
	{
		return path == null || path.Count == 0 ? null : path.Dequeue();
	}
}
