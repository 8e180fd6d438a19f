/// <summary>
/// Environment settings: endpoints, social app ID and name, an object URL and a tag.
/// </summary>
public interface IEnvironment
{
	//  Crm related variables
	string CrmEndpoint { get; }
	string GSEndpoint { get; }
	string FacebookAppId { get; }
	string FacebookAppName { get; }
	string OGObjectUrl { get; }
	string Tag { get; }
}
