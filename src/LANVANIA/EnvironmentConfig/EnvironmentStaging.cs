/*
 * The staging environment's fixed values, each a constant string. It has its own Facebook app id
 * and name, and the Tag "STAGING".
 */
namespace LANVANIA.EnvironmentConfig
{
	/// <summary>
	/// Staging environment.
	/// </summary>
	public class EnvironmentStaging : IEnvironment
	{
		
		public string CrmEndpoint
		{
			get { return "https://crm.staging.example"; }
		}

		public string GSEndpoint
		{
			get { return "https://gs.staging.example/gs/"; }
		}
		
		public string FacebookAppId
		{
			get { return "<FACEBOOK_APP_ID_STAGING>"; }
	    }
	
		public string FacebookAppName
		{
			get { return "safarismashstaging"; }
		}

		public string OGObjectUrl
		{
			get { return "https://crm.staging.example/facebook/safarismash/og/"; }
		}
		
		public string Tag
		{
			get { return "STAGING"; }
		}
	}
}
