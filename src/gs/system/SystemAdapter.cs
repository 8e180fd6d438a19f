using System.Collections.Generic;
using gs.environment;
using gs.profiler;
using gs.services;

namespace gs.system
{
    public interface SystemAdapter
	{
        /**
             * Initializes the component will deeplinks or any installation excecutable by that component
             * */
        void InitDeeplinks(object untypedComponent);

        /**
         * Initilizes identifiers using information container and environment settings
         **/
        void InitIdentifiers(Information info, Environment env);

		string GetBundleId ();
		string GetMACAddress();
		string GetIPAddress();
		string GetVendorIdentifier();
		string GetUserId();
		bool IsMobilePlatform();
		/// <summary>
		/// Sizes are longs, so drives larger than two gigabytes do not overflow.
		/// </summary>
		long GetDriveTotalSize();
		long GetDriveAvailableFreeSpace();
        
        /// <summary>
        /// More than one path is exposed, so callers can fall back when the main data path is
        /// unavailable.
        /// </summary>
        IList<string> AlternativePersistentDataPaths { get; }
		Platform GetPlatform();
		bool CanStoreFiles();
		Profiler GetProfiler();
		bool AppInstalled(string scheme);
	}
}
