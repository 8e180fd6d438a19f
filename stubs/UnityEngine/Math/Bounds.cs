// Stand-in for the Unity engine (UnityEngine.Bounds): not the engine, only what the game's scripts call.
namespace UnityEngine
{
    // An axis-aligned box kept as centre and extents (half the size).
    public struct Bounds
    {
        private Vector3 _center;
        private Vector3 _extents;

        public Vector3 center { get => _center; set => _center = value; }
        public Vector3 size { get => _extents * 2f; set => _extents = value * 0.5f; }
        public Vector3 min { get => _center - _extents; set => SetMinMax(value, max); }
        public Vector3 max { get => _center + _extents; set => SetMinMax(min, value); }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            _extents = (max - min) * 0.5f;
            _center = min + _extents;
        }

        public override string ToString() => "Center: " + _center + ", Extents: " + _extents;
    }
}
