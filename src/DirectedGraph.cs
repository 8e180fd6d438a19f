/*
 * Stores nodes in a shared NodeList and records each directed edge twice, in the source's
 * Neighbors and the target's ReverseNeighbors, so Remove can clean both sides. Lookup by value is
 * a linear scan. Cycle detection runs a depth-first walk from every node and tracks only the
 * current path.
 */
using System;
using System.Collections.Generic;

public class DirectedGraph<T>
{
    private NodeList<T> nodeSet;

    public DirectedGraph() : this(null) { }

    /// <summary>
    /// A null list gives an empty graph. A supplied list is used directly, not copied, so later
    /// changes to it show up in the graph.
    /// </summary>
    public DirectedGraph(NodeList<T> nodeSet)
    {
        if (nodeSet == null)
            this.nodeSet = new NodeList<T>();
        else
            this.nodeSet = nodeSet;
    }

    public void AddNode(GraphNode<T> node)
    {
        // Adds a node to the graph.
        nodeSet.Add(node);
    }

    public void AddNode(T value)
    {
        // Adds a node to the graph.
        nodeSet.Add(new GraphNode<T>(value));
    }

    /// <summary>
    /// Neither node is checked for membership in the graph, and adding the same edge twice stores
    /// it twice in both lists.
    /// </summary>
    public void AddDirectedEdge(GraphNode<T> from, GraphNode<T> to)
    {
        // Adds an edge to the graph. 
        from.Neighbors.Add(to);
        to.ReverseNeighbors.Add(from);
    }

    public void RemoveDirectedEdge(GraphNode<T> from, GraphNode<T> to)
    {
        // Collection.Remove drops only the first matching entry, so one call undoes one
        // AddDirectedEdge.
        from.Neighbors.Remove(to);
        to.ReverseNeighbors.Remove(from);
    }

    public NodeList<T> GetNeighbors(GraphNode<T> node)
    {
        return node.Neighbors;
    }

    public bool Contains(T value)
    {
        return nodeSet.FindByValue(value) != null;
    }

    public bool Remove(T value)
    {
        // first remove the node from the nodeSet
        GraphNode<T> nodeToRemove = (GraphNode<T>)nodeSet.FindByValue(value);
        if (nodeToRemove == null) // node wasn't found
            return false;

        // otherwise, the node was found
        nodeSet.Remove(nodeToRemove);

        // enumerate through each node in the nodeSet, removing edges to this node
        foreach (GraphNode<T> gnode in nodeSet) // to neighbors
        {
            // Only nodes still in the set are scanned; the removed node's own lists are left
            // unchanged.
            int index = gnode.Neighbors.IndexOf(nodeToRemove);
            if (index != -1)
            {
                // remove the reference to the node
                gnode.Neighbors.RemoveAt(index);
            }

            index = gnode.ReverseNeighbors.IndexOf(nodeToRemove);
            if (index != -1)
            {
                // remove the reference to the node
                gnode.ReverseNeighbors.RemoveAt(index);
            }
        }

        return true;
    }

    public NodeList<T> Nodes
    {
        get
        {
            return nodeSet;
        }
    }

    public int Count
    {
        get { return nodeSet.Count; }
    }

    public bool DoesGraphHaveCycle()
    {
        bool retVal = false;
        
        HashSet<GraphNode<T>> visited = new HashSet<GraphNode<T>>();
        foreach (GraphNode<T> nodeSetNode in Nodes)
        {
            visited.Clear();
            
            if (DirectedGraph<T>.hasCycleRecursive(visited, nodeSetNode))
            {
                retVal = true;
                break;
            }
        }

        return retVal;
    }


    private static bool hasCycleRecursive(HashSet<GraphNode<T>> visited, GraphNode<T> current)
    {
        // visited holds just the nodes on the current path, so meeting one again means a back
        // edge; e.g. A->B->A finds A already in the set on the third call.
        bool retVal = visited.Contains(current);
        if (!retVal)
        {
            visited.Add(current);
            foreach (GraphNode<T> neighbor in current.Neighbors)
            {
                if (DirectedGraph<T>.hasCycleRecursive(visited, neighbor))
                {
                    retVal = true;
                    break;
                }
            }
            // Removing on the way back lets other paths reach this node without a false cycle;
            // e.g. A->B, A->C, B->D, C->D reaches D twice with no cycle.
            visited.Remove(current);
        }

        return retVal;
    }
}
