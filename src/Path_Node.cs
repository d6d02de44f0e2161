using System.Collections.Generic;

public class Path_Node<T>
{
	public T data;
	public List<Path_Edge<T>> edges;
}
