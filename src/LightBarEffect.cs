/*
 * Blinks a row of lights by emitting single particles along local X. Awake splits lightCount
 * evenly spaced positions into even-index and odd-index arrays. While playing, Update emits the
 * even set on even time intervals of length rate and the odd set on odd ones.
 */
using UnityEngine;

public class LightBarEffect : MonoBehaviour
{
	public int lightCount;

	public float length;

	public float rate;

	private ParticleSystem _system;

	private Vector3[] _positionArray1;

	private Vector3[] _positionArray2;

	private int _currentInterval;

	private bool _isPlaying;

	public void Awake()
	{
		_system = GetComponent<ParticleSystem>();
		// The even-index array holds ceil(n/2) entries; 5 lights give 3 even and 2 odd.
		_positionArray1 = new Vector3[lightCount / 2 + lightCount % 2];
		_positionArray2 = new Vector3[lightCount / 2];
		_currentInterval = (int)(Time.time / rate);
		BuildArrays();
	}

	public void Update()
	{
		if (_isPlaying)
		{
			int num = (int)(Time.time / rate);
			// The counter advances by one per frame, so after a stall it emits once per frame
			// until it catches up. The parity always comes from the current interval.
			if (num >= _currentInterval)
			{
				_currentInterval++;
				if (num % 2 == 0)
				{
					EmitParticles(_positionArray1);
				}
				else
				{
					EmitParticles(_positionArray2);
				}
			}
		}
	}

	public void Play()
	{
		ParticleSystem component = GetComponent<ParticleSystem>();
		if (!(component == null))
		{
			_isPlaying = true;
			// Starts at the next interval, so the first emission waits for the next boundary.
			_currentInterval = (int)(Time.time / rate) + 1;
		}
	}

	public void Stop()
	{
		_isPlaying = false;
	}

	private void EmitParticles(Vector3[] positionArray)
	{
		// Only the position is overridden, so every other particle value comes from the system's
		// settings.
		ParticleSystem.EmitParams emitParams = default(ParticleSystem.EmitParams);
		for (int i = 0; i < positionArray.Length; i++)
		{
			emitParams.position = positionArray[i];
			_system.Emit(emitParams, 1);
		}
	}

	private void BuildArrays()
	{
		// Positions span length centred on 0. With length 4 and 5 lights they are −2, −1, 0, 1, 2,
		// so the first array gets −2, 0, 2 and the second −1, 1.
		Vector3 vector = new Vector3((0f - length) * 0.5f, 0f, 0f);
		for (int i = 0; i < lightCount; i++)
		{
			float num = length / (float)(lightCount - 1) * (float)i;
			if (i % 2 == 0)
			{
				_positionArray1[i / 2] = vector + new Vector3(num, 0f, 0f);
			}
			else
			{
				_positionArray2[i / 2] = vector + new Vector3(num, 0f, 0f);
			}
		}
	}
}
