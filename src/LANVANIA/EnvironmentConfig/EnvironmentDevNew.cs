/*
 * A second development environment: the same app id, name and Tag as EnvironmentDev, but with a
 * different host for the CRM, GS and OG addresses. The Tag cannot tell the two apart.
 */
namespace LANVANIA.EnvironmentConfig
{
	/// <summary>
	/// Development environment.
	/// </summary>
	public class EnvironmentDevNew : IEnvironment
	{
		
		public string CrmEndpoint
		{
			get { return "https://crm.dev300.example"; }
		}
		
		public string GSEndpoint
		{
			get { return "https://gs.dev300.example/gs/"; }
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
			get { return "https://crm.dev300.example/facebook/safarismash/og/"; }
		}
		
		public string Tag
		{
			get { return "DEV"; }
		}
	}
}
