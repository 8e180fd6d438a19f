/*
 * Shared shape of every request AssetManager polls: a UID linking it to its task, a Name used as
 * its Requests key, and abstract status, progress and Dispose members. Cancel only sets the
 * Cancelled flag.
 */
using System;
using UnityEngine;

namespace LANVANIA.AssetManager
{
	public abstract class BaseRequest
	{
		public BaseRequest(uint UID)
		{
			this.UID = UID;
		}

		public string Name { get; protected set; }

		public bool Cancelled { get; protected set; }

		public uint UID { get; protected set; }

		public abstract bool IsDone { get; }

		public abstract bool IsError { get; }

		public abstract string Error { get; }

		public abstract float Progress { get; }

		public void Cancel()
		{
			Cancelled = true;
		}

		public abstract void Dispose();
	}
}
