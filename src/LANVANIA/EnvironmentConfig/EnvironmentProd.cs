/*
 * The production environment's fixed values, each a constant string. It has its own Facebook app
 * id and name, and the Tag "PROD".
 */
namespace LANVANIA.EnvironmentConfig
{
	/// <summary>
	/// Production environment.
	/// </summary>
	public class EnvironmentProd : IEnvironment
	{

		public string CrmEndpoint
		{
			get { return "https://crm.prod.example"; }
		}
		
		public string GSEndpoint
		{
			get { return "https://gs.prod.example/gs/"; }
		}
		
		public string FacebookAppId
		{
			get { return "<FACEBOOK_APP_ID_PROD>"; }
		}
		
		public string FacebookAppName
		{
			get { return "safarismash"; }
		}
		
		public string OGObjectUrl
		{
			get { return "https://crm.prod.example/facebook/safarismash/og/"; }
		}

		public string Tag
		{
			get { return "PROD"; }
		}
	}
}
