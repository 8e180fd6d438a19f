/*
 * Describes a scalable asset with settable position, read-only width and height, a rectangle
 * accessor and explicit disposal.
 */
using UnityEngine;

namespace gs.popup.asset
{
    public interface Asset
    {
        double scale{ get; set; }
        int x {get;set;}
        int y {get;set;}
        int width{ get; }
        int height{ get; }
        Rect getRect ();
        void Dispose ();
    }
}
