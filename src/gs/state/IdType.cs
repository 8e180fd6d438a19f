namespace gs.state
{
	/// <summary>
	/// An id that remembers being changed until clean() is called.
	/// </summary>
	public class IdType
	{
		private string _id;
		private bool _dirty;

		public string Id
		{
			get { return _id; }
			set
			{
				_id = value;
				_dirty = true;
			}
		}

		public bool isDirty()
		{
			return _dirty;
		}

		public void clean()
		{
			_dirty = false;
		}
	}
}
