using System.Collections.ObjectModel;

public class NodeList<T> : Collection<GraphNode<T>>
{
    public NodeList() : base() { }

    /// <summary>
    /// Fills the list with null entries. FindByValue dereferences each entry, so these must be
    /// replaced before it runs.
    /// </summary>
    public NodeList(int initialSize)
    {
        // add the specified number of items
        for (int i = 0; i < initialSize; i++)
            base.Items.Add(default(GraphNode<T>));
    }

    public GraphNode<T> FindByValue(T value)
    {
        // search the list for the value
        foreach (GraphNode<T> node in Items)
        {
            // Returns the first match. A node whose Value is null throws here.
            if (node.Value.Equals(value))
                return node;
        }

        // if we reached here, we didn't find a matching node
        return null;
    }
}
