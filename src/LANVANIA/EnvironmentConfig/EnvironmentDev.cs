/*
 * The development environment's fixed endpoints, Facebook app id and name, and OG object base.
 * Every property returns a constant, and the Tag "DEV" is shared with EnvironmentDevNew.
 */
namespace LANVANIA.EnvironmentConfig
{
	/// <summary>
	/// Development environment.
	/// </summary>
	public class EnvironmentDev : IEnvironment
	{
		
		public string CrmEndpoint
		{
			get { return "https://crm.dev100.example"; }
		}
		
		public string GSEndpoint
		{
			get { return "https://gs.dev100.example/gs/"; }
		}
		
		public string FacebookAppId
		{
			get { return "<FACEBOOK_APP_ID_DEV>"; }
	    }
		
		public string FacebookAppName
		{
			get { return "safarismashdev"; }
		}

		public string OGObjectUrl
		{
			get { return "https://crm.dev100.example/facebook/safarismash/og/"; }
		}
		
		public string Tag
		{
			get { return "DEV"; }
		}
	}
}
