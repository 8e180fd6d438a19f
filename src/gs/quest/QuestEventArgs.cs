using System;

namespace gs.quest
{
	/// <summary>
	/// Names the quest whose state changed.
	/// </summary>
	public class QuestEventArgs : EventArgs
	{
		public QuestEventArgs(string id)
		{
			Id = id;
		}

		public string Id { get; private set; }
	}
}
