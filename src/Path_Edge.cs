public class Path_Edge<T>
{
	public float cost;
	// Null when the way to this neighbour is blocked.
	public Path_Node<T> node;
}
