// Stand-in for the Unity engine (UnityEngine.Matrix4x4): a placement (translation, rotation, scale), as a
// transform's local-to-world matrix is; enough to place a mesh's vertices in the world.
namespace UnityEngine
{
    public struct Matrix4x4
    {
        private Vector3 _position;
        private Quaternion _rotation;
        private Vector3 _scale;

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => new Matrix4x4 { _position = pos, _rotation = q, _scale = s };

        public Vector3 MultiplyPoint3x4(Vector3 point) => _position + _rotation * Vector3.Scale(_scale, point);
    }
}
