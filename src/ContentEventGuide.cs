/*
 * Sets each guide node's look from a 1-based level: earlier nodes show completed, later ones
 * locked, and the node for the level shows current on a win or lost otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContentEventGuide : MonoBehaviour 
{
	public List<ContentEventGuideNode> Nodes;

	public void Init (bool win, int level)
	{
		if(Nodes != null)
		{
			for (int i = 0; i < Nodes.Count; i++) 
			{
				if(i == level - 1)
				{
					if(win)
					{
						Nodes[i].Init(ContentEventGuideNode.State.CURRENT);
					}
					else
					{
						Nodes[i].Init(ContentEventGuideNode.State.LOST);
					}
				}
				else if(i < level - 1)
				{
					Nodes[i].Init(ContentEventGuideNode.State.COMPLETED);
				}
				else
				{
					Nodes[i].Init(ContentEventGuideNode.State.LOCKED);
				}
			}
		}
	}


}
