using System.Collections.Generic;
using UnityEngine;

namespace NodeEditor
{
	/// <summary>
	/// A safari dialog or stage as the node editor shows it.
	/// </summary>
	public interface INodeData
	{
		string Id { get; set; }
		string Title { get; }
		string Description { get; }
		string Camera { get; set; }
		NodeType Type { get; }
		bool Last { get; set; }
		Color BackgroundColor { get; }
		Vector2 GraphPosition { get; set; }
		List<string> IncomingEdges { get; set; }
		List<string> UpcomingTasks { get; set; }
		Texture Icon { get; }
	}
}
