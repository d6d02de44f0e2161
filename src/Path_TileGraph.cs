/*
 * Builds a pathfinding graph over the given tiles, with one node per tile and four edges per node
 * in the order of the tile's neighbour array. An edge to an unusable neighbour is kept, with a
 * null node and zero cost, so each edge slot stays aligned with its neighbour slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class Path_TileGraph
{

	public Dictionary<Tile, Path_Node<Tile>> nodes;

	public Path_TileGraph(Tile[] graphTiles)
	{
		nodes = new Dictionary<Tile, Path_Node<Tile>> (); 

		for (int i = 0; i < graphTiles.Length; i++) 
		{
			Path_Node<Tile> n = new Path_Node<Tile> ();
			n.data = graphTiles[i];
			// Add throws if the array holds the same tile twice.
			nodes.Add(graphTiles[i], n);
			nodes [graphTiles [i]].edges = new List<Path_Edge<Tile>> ();
		}

		foreach (Tile t in nodes.Keys) 
		{
			Path_Node<Tile> n = nodes[t];
			List<Path_Edge<Tile>> edges = new List<Path_Edge<Tile>> ();
			Tile[] neighbours = t.GetNeighbours ();

			// Reads the first four neighbour slots, so GetNeighbours must return at least four
			// entries.
			for (int i = 0; i < 4; i++) {
				Path_Edge<Tile> e = new Path_Edge<Tile> ();

				if (neighbours [i] == null || !nodes.ContainsKey (neighbours [i])) {
					e.cost = 0;
					e.node = null;
					edges.Add (e);
					continue;
				}
				if (neighbours [i].VisibleType == TileType.Hidden || neighbours [i].VisibleType == TileType.Empty ||
				    neighbours [i].VisibleType == TileType.Teleport) {
						e.cost = 0;
						e.node = null;
				} else if (neighbours [i].InstalledCubes.Count > 0 || neighbours [i].InstalledObject != null) {
						e.cost = 0;
						e.node = null;
				} else if (neighbours [i].VisibleY == t.VisibleY + 1 && neighbours [i].VisibleType == TileType.Elevator) {
						e.cost = 1;
						e.node = nodes [neighbours [i]];
				} else if (neighbours [i].VisibleY > t.VisibleY) {
						e.cost = 0;
						e.node = null;
				} else if (neighbours [i].VisibleY <= t.VisibleY) {
						e.cost = 1;
						e.node = nodes [neighbours [i]];
				}

				edges.Add (e);
			}
			n.edges = edges;
		}
	}
}
