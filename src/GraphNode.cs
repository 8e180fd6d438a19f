/// <summary>
/// Node&lt;T&gt; holds a value and a neighbor list that only subclasses can reach, and
/// GraphNode&lt;T&gt; exposes that list publicly and adds a reverse list of nodes that point at it.
/// Both GraphNode lists are created on first read, so callers never get null. The hiding Neighbors
/// property has no setter, so outgoing edges change only through the returned list, which
/// DirectedGraph updates together with ReverseNeighbors.
/// </summary>
public class Node<T>
{
    private T data;
    private NodeList<T> neighbors = null;

    public Node() { }
    public Node(T data) : this(data, null) { }
    public Node(T data, NodeList<T> neighbors)
    {
        this.data = data;
        this.neighbors = neighbors;
    }

    public T Value
    {
        get
        {
            return data;
        }
        set
        {
            data = value;
        }
    }

    protected NodeList<T> Neighbors
    {
        get
        {
            return neighbors;
        }
        set
        {
            neighbors = value;
        }
    }
}

public class GraphNode<T> : Node<T>
{
    private NodeList<T> reverseNeighbors = null;

    public GraphNode() : base() { }
    public GraphNode(T value) : base(value) { }
    public GraphNode(T value, NodeList<T> neighbors, NodeList<T> reverseNeighbors) : base(value, neighbors)
    {
        this.reverseNeighbors = reverseNeighbors;
    }

    new public NodeList<T> Neighbors
    {
        get
        {
            if (base.Neighbors == null)
                base.Neighbors = new NodeList<T>();
            return base.Neighbors;
        }
    }

    public NodeList<T> ReverseNeighbors
    {
        get
        {
            if (reverseNeighbors == null)
                reverseNeighbors = new NodeList<T>();
            return reverseNeighbors;
        }
        set
        {
            reverseNeighbors = value;
        }
    }
}
