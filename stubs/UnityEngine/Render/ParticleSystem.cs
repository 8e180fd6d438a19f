// Stand-in for the Unity engine (UnityEngine.ParticleSystem with its modules, MinMaxCurve, MinMaxGradient, Burst,
// Particle, EmitParams): holds the values set on it and the particles emitted into it; nothing is simulated or drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // The modules are structs that write straight through to these values.
        private float _duration = 5f;
        private int _maxParticles = 1000;
        private MinMaxCurve _startLifetime = 5f;
        private MinMaxCurve _startSpeed = 5f;
        private MinMaxCurve _startSize = 1f;
        private bool _startSize3D;
        private MinMaxCurve _startSizeX = 1f;
        private MinMaxCurve _startSizeY = 1f;
        private MinMaxCurve _startSizeZ = 1f;
        private MinMaxGradient _startColor = Color.white;
        private MinMaxCurve _rateOverTime = 10f;
        private Burst[] _bursts = new Burst[0];
        private float _shapeRadius = 1f;
        private float _flipU;
        private Transform[] _planes = new Transform[CollisionModule.PlaneCount];
        private Particle[] _particles = new Particle[0];

        public uint randomSeed { get; set; }
        public bool isPlaying { get; private set; }
        public bool isStopped => !isPlaying;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public TextureSheetAnimationModule textureSheetAnimation => new TextureSheetAnimationModule(this);
        public CollisionModule collision => new CollisionModule(this);

        /// <summary>
        /// withChildren is ignored, where Unity also plays, stops or clears child particle systems;
        /// Play only sets the flag, since nothing here emits particles over time.
        /// </summary>
        public void Play(bool withChildren = true) => isPlaying = true;
        public void Stop(bool withChildren = true) => isPlaying = false;
        public void Clear(bool withChildren = true) => _particles = new Particle[0];
        /// <summary>
        /// Unity keeps IsAlive true while emitted particles remain, even after Stop; here it
        /// follows isPlaying alone, and Stop leaves _particles as they are.
        /// </summary>
        public bool IsAlive(bool withChildren = true) => isPlaying;

        public void Emit(int count) => Emit(default(EmitParams), count);

        public void Emit(EmitParams emitParams, int count)
        {
            int total = System.Math.Min(_particles.Length + count, _maxParticles);
            Particle[] particles = new Particle[total];
            System.Array.Copy(_particles, particles, System.Math.Min(_particles.Length, total));
            for (int i = _particles.Length; i < total; i++)
            {
                // Only position and lifetime are set, the lifetime being startLifetime's upper
                // bound; Unity also gives speed, size and colour and can pick a lifetime between
                // the bounds, and Emit(count) here puts every particle at the origin rather than
                // spreading them over the shape.
                float lifetime = _startLifetime.constant;
                particles[i] = new Particle { position = emitParams.position, startLifetime = lifetime, remainingLifetime = lifetime };
            }
            _particles = particles;
        }

        public int GetParticles(Particle[] particles)
        {
            int count = System.Math.Min(particles.Length, _particles.Length);
            System.Array.Copy(_particles, particles, count);
            return count;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            _particles = new Particle[size];
            System.Array.Copy(particles, _particles, size);
        }

        public struct MainModule
        {
            private readonly ParticleSystem _s;

            internal MainModule(ParticleSystem s) { _s = s; }

            public float duration { get => _s._duration; set => _s._duration = value; }
            public int maxParticles { get => _s._maxParticles; set => _s._maxParticles = value; }
            public MinMaxCurve startLifetime { get => _s._startLifetime; set => _s._startLifetime = value; }
            public MinMaxCurve startSpeed { get => _s._startSpeed; set => _s._startSpeed = value; }
            public MinMaxCurve startSize { get => _s._startSize; set => _s._startSize = value; }
            public bool startSize3D { get => _s._startSize3D; set => _s._startSize3D = value; }
            public MinMaxCurve startSizeX { get => _s._startSizeX; set => _s._startSizeX = value; }
            public MinMaxCurve startSizeY { get => _s._startSizeY; set => _s._startSizeY = value; }
            public MinMaxCurve startSizeZ { get => _s._startSizeZ; set => _s._startSizeZ = value; }
            public MinMaxGradient startColor { get => _s._startColor; set => _s._startColor = value; }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _s;

            internal EmissionModule(ParticleSystem s) { _s = s; }

            public MinMaxCurve rateOverTime { get => _s._rateOverTime; set => _s._rateOverTime = value; }

            public void SetBursts(Burst[] bursts) => _s._bursts = (Burst[])bursts.Clone();
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem _s;

            internal ShapeModule(ParticleSystem s) { _s = s; }

            public float radius { get => _s._shapeRadius; set => _s._shapeRadius = value; }
        }

        public struct TextureSheetAnimationModule
        {
            private readonly ParticleSystem _s;

            internal TextureSheetAnimationModule(ParticleSystem s) { _s = s; }

            public float flipU { get => _s._flipU; set => _s._flipU = value; }
        }

        public struct CollisionModule
        {
            internal const int PlaneCount = 6;
            private readonly ParticleSystem _s;

            internal CollisionModule(ParticleSystem s) { _s = s; }

            public int maxPlaneCount => PlaneCount;

            public void SetPlane(int index, Transform transform) => _s._planes[index] = transform;
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) : this(constant, constant) { }

            public MinMaxCurve(float min, float max)
            {
                constantMin = min;
                constantMax = max;
            }

            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float constant { get => constantMax; set => constantMin = constantMax = value; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) : this(color, color) { }

            public MinMaxGradient(Color min, Color max)
            {
                colorMin = min;
                colorMax = max;
            }

            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Color color { get => colorMax; set => colorMin = colorMax = value; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct Burst
        {
            public float time { get; set; }
            public short minCount { get; set; }
            public short maxCount { get; set; }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
        }
    }
}
