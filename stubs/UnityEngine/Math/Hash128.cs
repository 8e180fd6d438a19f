// Stand-in for the Unity engine (UnityEngine.Hash128): not the engine, only what the game's scripts call.
using System;

namespace UnityEngine
{
    public struct Hash128 : IEquatable<Hash128>
    {
        private readonly uint _u0, _u1, _u2, _u3;

        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3) { _u0 = u32_0; _u1 = u32_1; _u2 = u32_2; _u3 = u32_3; }

        public bool Equals(Hash128 other) => _u0 == other._u0 && _u1 == other._u1 && _u2 == other._u2 && _u3 == other._u3;
        public override bool Equals(object obj) => obj is Hash128 h && Equals(h);
        public override int GetHashCode() => HashCode.Combine(_u0, _u1, _u2, _u3);
    }
}
