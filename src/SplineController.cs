using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The camera path over the world map. A position on it (t) is the distance travelled along it from
/// the first node, 0 to Length; Current is the pose there. With interpolation on, positions follow
/// a curve through the nodes instead of straight lines between them.
/// </summary>
public class SplineController
{
    private PRTransform[] _nodes;
    private float[] _nodeT;
    private bool _interpolate;
    private float _t;

    public PRTransform Current { get; private set; }
    public float Length { get; private set; }

    public SplineController(PRTransform[] nodes)
    {
        _nodes = nodes ?? new PRTransform[0];
        _nodeT = new float[_nodes.Length];
        for (int i = 1; i < _nodes.Length; i++)
        {
            _nodeT[i] = _nodeT[i - 1] + Vector3.Distance(_nodes[i - 1].pos, _nodes[i].pos);
        }
        Length = _nodes.Length > 0 ? _nodeT[_nodes.Length - 1] : 0f;
        SetSplinePosition(0f);
    }

    public void SetInterpolation(bool interpolate)
    {
        _interpolate = interpolate;
        SetSplinePosition(_t);
    }

    public float GetSplinePosition()
    {
        return _t;
    }

    public void SetSplinePosition(float t)
    {
        _t = Mathf.Clamp(t, 0f, Length);
        Current = evaluate(_t);
    }

    public void Move(float distance)
    {
        SetSplinePosition(_t + distance);
    }

    /// <summary>
    /// The position on the path closest to each point: where the camera stands to look at it.
    /// </summary>
    public List<float> GenTPositions(PRTransform[] points)
    {
        List<float> result = new List<float>();
        if (points != null)
        {
            foreach (PRTransform p in points)
            {
                float bestT = 0f;
                float bestDist = float.MaxValue;
                for (int i = 0; i + 1 < _nodes.Length; i++)
                {
                    Vector3 a = _nodes[i].pos;
                    Vector3 ab = _nodes[i + 1].pos - a;
                    float segLength = ab.magnitude;
                    float along = segLength > 0f ? Mathf.Clamp(Vector3.Dot(p.pos - a, ab / segLength), 0f, segLength) : 0f;
                    float dist = Vector3.Distance(p.pos, a + (segLength > 0f ? ab / segLength * along : Vector3.zero));
                    if (dist < bestDist)
                    {
                        bestDist = dist;
                        bestT = _nodeT[i] + along;
                    }
                }
                result.Add(bestT);
            }
        }
        return result;
    }

    private PRTransform evaluate(float t)
    {
        if (_nodes.Length == 0)
        {
            return PRTransform.identity;
        }

        int i = 0;
        while (i + 2 < _nodes.Length && t > _nodeT[i + 1])
        {
            i++;
        }
        if (_nodes.Length == 1)
        {
            return _nodes[0];
        }

        float segLength = _nodeT[i + 1] - _nodeT[i];
        float u = segLength > 0f ? Mathf.Clamp01((t - _nodeT[i]) / segLength) : 0f;
        Vector3 p1 = _nodes[i].pos;
        Vector3 p2 = _nodes[i + 1].pos;
        Vector3 pos;
        if (_interpolate)
        {
            // Catmull-Rom through the neighbouring nodes; the ends repeat their node.
            Vector3 p0 = i > 0 ? _nodes[i - 1].pos : p1;
            Vector3 p3 = i + 2 < _nodes.Length ? _nodes[i + 2].pos : p2;
            float u2 = u * u;
            float u3 = u2 * u;
            pos = 0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
        }
        else
        {
            pos = Vector3.Lerp(p1, p2, u);
        }
        return new PRTransform(pos, Quaternion.Slerp(_nodes[i].rot, _nodes[i + 1].rot, u));
    }
}
