/*
 * Declares how popups are built from event data. A factory is set up with system services, a cache
 * manager and a DLC source, then lists the files an event needs. It can check, cache, load and
 * unload those files and builds a Popup from an event id and a data dictionary. AssetLoaded and
 * AssetLoadFailed report asset loading outcomes.
 */
using System.Collections.Generic;
using gs.cache;
using gs.dlc;
using gs.system;

namespace gs.popup
{

    public interface PopupFactory
    {

        /// <summary>
        /// Returns a PopupFactory, so the call can be chained with the others.
        /// </summary>
        PopupFactory init (SystemServices sys, CacheManager cache, DLC dlc);
        List<string> getFilesForEvent(IDictionary<string,object> ev);
        void updateFileCache(List<string> files);
        bool filesValid(List<string> files);
        Popup build (string eventId, IDictionary<string, object> data);
        bool filesLoaded(List<string> files);
        T getLoadedFile<T>(string file);
        void unloadFile<T>(string file);
        void memoryReport();
        event System.EventHandler<PopupEventArgs> AssetLoaded;
        event System.EventHandler<PopupEventArgs> AssetLoadFailed;

    }

}
