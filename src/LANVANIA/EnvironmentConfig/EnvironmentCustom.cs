/*
 * An environment whose values are set at runtime rather than fixed. FacebookAppId and
 * FacebookAppName can be set only through CopyFrom.
 */
namespace LANVANIA.EnvironmentConfig
{
	/// <summary>
	/// Custom environment.
	/// </summary>
	public class EnvironmentCustom : IEnvironment
	{

		public string CrmEndpoint
		{
			get;
			set;
		}
		
		public string GSEndpoint
		{
			get;
			set;
	    }
	
		public string FacebookAppId
		{
			get;
			private set;
	    }
	
		public string FacebookAppName
		{
			get;
			private set;
		}

		public string OGObjectUrl
		{
			get;
			set;
		}
		
		public string Tag
		{
			get;
			set;
		}
		
		/// <summary>
		/// Copies all six values from another environment, which must not be null. Later changes to
		/// either object do not affect the other.
		/// </summary>
		public void CopyFrom(IEnvironment prototypeEnv)
		{
			this.CrmEndpoint = prototypeEnv.CrmEndpoint;
			this.GSEndpoint = prototypeEnv.GSEndpoint;
			this.FacebookAppId = prototypeEnv.FacebookAppId;
			this.FacebookAppName = prototypeEnv.FacebookAppName;	
			this.OGObjectUrl = prototypeEnv.OGObjectUrl;
			this.Tag = prototypeEnv.Tag;
		}	
	}
}
