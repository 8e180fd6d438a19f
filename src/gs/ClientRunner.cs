namespace gs
{
	/// <summary>
	/// The hidden object GS.Init makes: each frame it hands on the answers the server gave since
	/// the last one, as a network client's come on a later frame.
	/// </summary>
	public class ClientRunner : UnityEngine.MonoBehaviour
	{
		void Update()
		{
			if (GS.Api != null)
			{
				GS.Api.DeliverAnswers();
			}
		}
	}
}
