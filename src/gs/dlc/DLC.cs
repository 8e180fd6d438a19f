/*
 * Declares DLC error codes, a downloadable-content contract and the adapter below it. Start, path
 * resolution, directory listing and per-file priority exist on both. The contract reports init,
 * manifest, file and finish outcomes as events, while the adapter adds init and app-background
 * calls.
 */
using System;
using System.Collections.Generic;

namespace gs.dlc
{
	/// <summary>
	/// All codes are negative, from -1 to -13, and there is no zero member, so a default DLCError
	/// matches no named value.
	/// </summary>
	public enum DLCError {
		GENERAL_ERROR = -1,
		ALREADY_STARTED_ERROR = -2,
		CONFIG_ERROR = -3,
		METADATA_ERROR = -4,
		MANIFEST_MISSING_ERROR = -5,
		MANIFEST_IO_ERROR = -6,
		MANIFEST_JSON_ERROR = -7,
		NO_SPACE_ERROR = -8,
		NO_CONTEXT_ERROR = -9,
		NO_WIFI_ERROR = -10,
		NOT_STARTED_ERROR = -11,
		CONNECTION_ERROR = -12,
		TIMEOUT_ERROR = -13,
	}

	public interface DLC
	{
		event EventHandler InitError;
		event EventHandler ManifestReady;
		event EventHandler ManifestError;
		event EventHandler FileReady;
		event EventHandler FileError;
		event EventHandler DLCFinished;


		/// <summary>
		/// Every Start parameter is optional: dlcID and manifest default to null, priority to 1 and
		/// forceUpdate to false.
		/// </summary>
		void Start(string dlcID = null, IDictionary<string, object> manifest = null, int priority = 1, bool forceUpdate = false);

		/// <summary>
		/// dlcPriority is required here but defaults to false on the adapter.
		/// </summary>
		string ResolvePath(string pathname, bool dlcPriority);

		List<string> GetDirectoryListing(string directory);

		/// <summary>
		/// dlcId defaults to the literal string default.
		/// </summary>
		void SetFileDownloadPriority(string pathname, int priority, string dlcId = "default");
	}
		

	public interface DLCAdapter
	{
		void Init();

		/// <summary>
		/// The adapter takes the manifest as a JSON string, where DLC.Start takes a dictionary, and
		/// here every argument is required.
		/// </summary>
		void Start(string processedId, string json, int priority, bool forceUpdate);

		string ResolvePath(string pathname, bool dlcPriority = false);

		List<string> GetDirectoryListing(string directory);

		void SetFileDownloadPriority(string pathname, int priority, string dlcId = "default");

		void ApplicationDidEnterBackground();
	}
}
