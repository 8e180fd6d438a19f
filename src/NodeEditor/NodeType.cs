/*
 * Tells the node editor whether a node is a dialog or a stage.
 */
namespace NodeEditor
{
	public enum NodeType
	{
		DIALOG,
		STAGE
	}
}
