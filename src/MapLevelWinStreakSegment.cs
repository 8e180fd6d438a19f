/*
 * Builds and animates a ribbon mesh that follows a cubic Bezier curve between two node transforms.
 * StartPath stores the nodes and, after a LeanTween delay, either draws the whole ribbon at once
 * or tweens a value from 0 to 1 that drives UpdateMesh and UpdateEdgeEffect each frame, so the
 * ribbon grows or fades in while the edge effect rides the curve. Both methods build the same
 * control points from each node's right axis and ControlLength. Show and Fade later rewrite only
 * vertex colors. Tweens are tied to this game object and cancelled in OnDestroy, which also
 * destroys the mesh.
 */
using UnityEngine;

/// <summary>
/// Builds a curved trail mesh between two map nodes, with an optional intro
/// animation, fading and texture scrolling.
/// </summary>
public class MapLevelWinStreakSegment : MonoBehaviour
{
    public bool IntroGrow;
    public bool IntroFade;
    public float Width;
    public float HeightOffset;
    public Color StartColor = Color.white;
    public Gradient IntroColorFade;
    public Gradient ColorAlongPath;
    /// <summary>
    /// Number of samples along the curve, each giving a left and a right vertex; it must be at
    /// least 2, since each sample's t divides by Smoothness - 1.
    /// </summary>
    public int Smoothness = 2;
    /// <summary>
    /// Distance along each node's right axis to its Bezier control point: behind the source (minus
    /// right) and ahead of the destination (plus right).
    /// </summary>
    public float ControlLength = 1.5f;
    public float VOffset;
    public float VTile = 1f;
    public Transform EdgeEffectTransform;

    [Header("Debug Properties")]
    public bool DebugPlayOnAwake;
    public float DebugStartDelay;
    public Transform DebugSourceNode;
    public Transform DebugDestinationNode;

    private Transform _sourceNode;
    private Transform _destinationNode;
    private Vector3[] _newVertices;
    private Color[] _newColors;
    private Vector2[] _newUV;
    private int[] _newTriangles;
    private Mesh _mesh;
    private MeshRenderer _meshRenderer;
    private bool _isHidden;

    private void Awake()
    {
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        if (meshFilter != null)
        {
            // MeshFilter.mesh hands this component its own mesh instance, which OnDestroy
            // destroys.
            _mesh = GetComponent<MeshFilter>().mesh;
            if (_mesh == null)
                Log.Error(this, "Mesh not found on " + this.gameObject.name);
        }
        else
            Log.Error(this, "Mesh filter not found on " + this.gameObject.name);

        _meshRenderer = GetComponent<MeshRenderer>();
        if (_meshRenderer == null) Log.Error(this, "Mesh Renderer not found on " + this.gameObject.name);

        if (DebugPlayOnAwake && DebugSourceNode != null && DebugDestinationNode != null)
        {
            Log.Warning(this, "MapLevelWinStreakSegment set to debug mode.");
            StartPath(DebugSourceNode, DebugDestinationNode, true, DebugStartDelay);
        }
        EnableEdgeEffect(false);
    }   

    public virtual void StartPath(Transform currentNode, Transform nextNode, bool playIntro, float delay = 0f)
    {
        _sourceNode = currentNode;
        _destinationNode = nextNode;
        
        
        // The nodes are stored at once, but all drawing waits for the delay.
        LeanTween.delayedCall(this.gameObject, delay, () => 
        {
            if (playIntro == true)
            {
                float introDuration = GameConfig.instance.Environment.WinStreakPathSegmentIntroDuration;
                UpdateEdgeEffect(0f);
                EnableEdgeEffect(true, 0f);
                SoundManager.PlaySFX("rainbow_trail");
                // Without IntroGrow the full-length geometry is built once here, and the tween
                // below passes updateMesh false, so only UVs and IntroColorFade colors change.
                if (!IntroGrow) UpdateMesh(1f);
                LeanTween.value(this.gameObject, 0f, 1f, introDuration).setOnUpdate((float value) => 
                {
                    UpdateMesh(value, IntroGrow);
                    UpdateEdgeEffect(value);
                    
                }).setOnComplete(() => 
                {
                    UpdateMesh(1f, IntroGrow);
                    // Hides the edge effect half a second after the intro ends.
                    EnableEdgeEffect(false, 0.5f);
                });
            }
            else
                UpdateMesh(1f);
        });
        
    }

    private void UpdateMesh(float normalizedTime, bool updateMesh = true, bool updateUVs = true, bool updateColor = true)
    {
        if (updateMesh)
        {
            _newVertices = new Vector3[2 * Smoothness * 2];
            _newTriangles = new int[(2 * Smoothness - 1) * 6];
        }
        if (updateColor) _newColors = new Color[2 * Smoothness * 2];
        if (updateUVs) _newUV = new Vector2[2 * Smoothness * 2];

        for (int i = 0; i < Smoothness; ++i)
        {
            if (updateMesh)
            {
                // Samples span t from 0 to normalizedTime, so the ribbon grows; e.g. Smoothness 5
                // and normalizedTime 0.5 give t = 0, 0.125, 0.25, 0.375, 0.5, covering the first
                // half of the curve.
                float t = (float)i / (Smoothness - 1) * normalizedTime;
                Vector3 sourcePoint = _sourceNode.position;
                Vector3 controlPointSource = _sourceNode.position - _sourceNode.right * ControlLength;
                Vector3 controlPointDest = _destinationNode.position + _destinationNode.right * ControlLength;
                Vector3 destPoint = _destinationNode.position;
                Vector3[] pointAndTangent = CalculateCubicBezierPointAndTangent(t, sourcePoint, controlPointSource, controlPointDest, destPoint);
                Vector3 point = pointAndTangent[0];
                Vector3 tangent = pointAndTangent[1];
                // The tangent is normalized, so for a level tangent this is a unit horizontal side
                // vector and the ribbon is 2 * Width wide.
                Vector3 widthOffset = Vector3.Cross(tangent, Vector3.up);
                // Sample i writes vertex 2i on one edge and 2i+1 on the other, converted into this
                // object's local space before HeightOffset is added to local y.
                _newVertices[i * 2] = transform.InverseTransformPoint(point - widthOffset * Width);
                _newVertices[i * 2].y += HeightOffset;
                _newVertices[i * 2 + 1] = transform.InverseTransformPoint(point + widthOffset * Width);
                _newVertices[i * 2 + 1].y += HeightOffset;
                
                // Each later sample closes a quad with the previous one; for i = 1 the triangles
                // are (0, 1, 3) and (0, 3, 2).
                if (i != 0)
                {
                    int ii = i - 1;
                    _newTriangles[ii * 6] = i * 2 - 2;
                    _newTriangles[ii * 6 + 1] = i * 2 - 1;
                    _newTriangles[ii * 6 + 2] = i * 2 + 1;
                    _newTriangles[ii * 6 + 3] = i * 2 - 2;
                    _newTriangles[ii * 6 + 4] = i * 2 + 1;
                    _newTriangles[ii * 6 + 5] = i * 2;
                }
            }

            if (updateColor)
            {
                // All vertices share one color: the IntroColorFade value at normalizedTime tinted
                // by StartColor.
                Color color = IntroColorFade.Evaluate(normalizedTime) * StartColor;

                _newColors[i * 2] = color;
                _newColors[i * 2 + 1] = color;
            }
            if (updateUVs)
            {
                // By precedence this is VOffset + i * Smoothness * VTile / 2; with Smoothness 4,
                // VTile 1 and VOffset 0, sample 3 gets V = 6.
                float currentVPos = VOffset + ((float)i) / 2 * Smoothness * VTile;
                _newUV[i * 2] = new Vector2(0f, currentVPos);
                _newUV[i * 2 + 1] = new Vector2(1f, currentVPos);
            }
        }
        
        if (updateMesh)
        {
            // Vertices are assigned before triangles so the new indices are checked against the
            // new vertex array.
            _mesh.vertices = _newVertices;
            _mesh.triangles = _newTriangles;
        }
        if (updateUVs) _mesh.uv = _newUV;
        if (updateColor) _mesh.colors = _newColors;
    }

    /// <summary>
    /// Returns the point at t and a normalized direction; outside 0..1 it clamps to an end point
    /// and uses that end's control direction, negated at the destination so it points along travel.
    /// </summary>
    private Vector3[] CalculateCubicBezierPointAndTangent(float t, Vector3 sourcePoint, Vector3 sourceControl, Vector3 destControl, Vector3 destPoint)
    {
        Vector3[] result = new Vector3[2];

        if (t <= 0f)
        {
            result[0] = sourcePoint;
            result[1] = Vector3.Normalize(sourceControl - sourcePoint);
        }
        else if (t >= 1f)
        {
            result[0] = destPoint;
            result[1] = -Vector3.Normalize(destControl - destPoint);
        }
        else
        {
            float u = 1 - t;
            float tt = t * t;
            float uu = u * u;
            float uuu = uu * u;
            float ttt = tt * t;

            Vector3 p = uuu * sourcePoint;
            p += 3 * uu * t * sourceControl;
            p += 3 * u * tt * destControl;
            p += ttt * destPoint;

            // Writing Q0 and Q1 for the quadratic blends of the first and last three points, p is
            // u*Q0 + t*Q1, so this difference is u*(Q1 - Q0), parallel to the Bezier derivative
            // 3*(Q1 - Q0).
            Vector3 tangent = Vector3.Normalize(uu * sourceControl + 2 * u * t * destControl + tt * destPoint - p);

            result[0] = p;
            result[1] = tangent;
        }

        return result;
    }
    
    public void Show(bool show, float fadeDuration = 0.3f)
    {
        // Acts only on a state change; _isHidden starts false, so a first Show(true) does nothing
        // while Show(false) fades out.
        if (show == _isHidden)
        {
            _isHidden = !show;
            Fade(show, fadeDuration);
        }
    }

    public void Fade(bool fadeIn, float duration)
    {
        // Each frame replaces the alpha of StartColor, ramping it 0 to 1 for fade-in or 1 to 0 for
        // fade-out.
        LeanTween.value(this.gameObject, 0f, 1f, duration)
            .setOnUpdate((float value) =>
        {
            Color color = StartColor;
            if (fadeIn)
                color.a = value;
            else
                color.a = 1f - value;
            UpdateColor(color, value);
        });
    }

    private void UpdateColor(Color color, float normalizedTime)
    {
        // Sized like the arrays UpdateMesh assigns, so the count check below passes once
        // UpdateMesh has built the mesh.
        _newColors = new Color[2 * Smoothness * 2];
        for (int i = 0; i < Smoothness; ++i)
        {
            _newColors[i * 2] = color;
            _newColors[i * 2 + 1] = color;
        }
        // this is to avoid a CPGMeshVBO crash
        if (_newColors.Length == _mesh.vertices.Length)
            _mesh.colors = _newColors;
    }

    private void UpdateEdgeEffect(float normalizedTime)
    {
        if (EdgeEffectTransform != null && _sourceNode != null && _destinationNode != null)
        {
            float t = normalizedTime;
            Vector3 sourcePoint = _sourceNode.position;
            Vector3 controlPointSource = _sourceNode.position - _sourceNode.right * ControlLength;
            Vector3 controlPointDest = _destinationNode.position + _destinationNode.right * ControlLength;
            Vector3 destPoint = _destinationNode.position;
            Vector3[] pointAndTangent = CalculateCubicBezierPointAndTangent(t, sourcePoint, controlPointSource, controlPointDest, destPoint);
            Vector3 point = pointAndTangent[0];
            Vector3 tangent = pointAndTangent[1];
            // Lifted 0.1 above the ribbon's height offset, applied here to world y.
            point.y += (HeightOffset + 0.1f);
            EdgeEffectTransform.position = point;
            // Points the effect's forward axis along the curve with world up kept.
            EdgeEffectTransform.rotation = Quaternion.LookRotation(tangent, Vector3.up);
        }
    }

    private void EnableEdgeEffect(bool value, float delay = 0f)
    {
        // Delayed so the effect can be hidden some time after the intro ends; the target is
        // checked again when the call fires.
        LeanTween.delayedCall(this.gameObject, delay, () =>
        {
            if (EdgeEffectTransform != null)
                EdgeEffectTransform.gameObject.SetActive(value);
        });
    }

    /// <summary>
    /// Stored only; it takes effect the next time UpdateMesh rebuilds UVs.
    /// </summary>
    public void SetVOffset(float offset)
    {
        VOffset = offset;
    }

    /// <summary>
    /// Stored only; it takes effect the next time UpdateMesh rebuilds UVs.
    /// </summary>
    public void SetVTiling(float tiling)
    {
        VTile = tiling;
    }

    public void SetVScrollSpeed(float speed)
    {
        if (_meshRenderer != null)
        {
            // sharedMaterial is shared with every renderer using it, so the speed changes for all
            // of them.
            Material material = _meshRenderer.sharedMaterial;
            if (material != null)
                material.SetFloat("_Speed", speed);
        }
    }

    private void OnDestroy()
    {
        // Cancelling first keeps pending tween callbacks from writing to the mesh destroyed below.
        LeanTween.cancel(this.gameObject);
        if (_mesh != null)
        {
            _mesh.Clear();
            Destroy(_mesh);
        }

    }
}
