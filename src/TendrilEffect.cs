/*
 * Builds a ribbon mesh each frame that follows a chain of locator nodes moved by an Animator.
 * Awake gathers the locators and the mesh, and StartTendrilAnimation scales the object from a
 * length and starts the reach animation. LateUpdate then rebuilds vertices, triangles, UVs and
 * colors from the locators' current poses. Width comes from a curve along the chain, and color
 * comes from a gradient over a tweened lifetime unless the tendril is persistent. RetractTendril
 * triggers the retract state and destroys the object afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

public class TendrilEffect : MonoBehaviour
{
    public AnimationCurve WidthAlongTendril;
    public float TaperScale = 1.0f;
    public GameObject AnimationRoot;
    public Color StartColor = Color.white;
    public Gradient ColorOverLifetime;
    public float VTile = 1.0f;
    public float VOffset = 0.0f;

    /// <summary>
    /// Rebuilt in full every LateUpdate while animating, with two vertices per locator.
    /// </summary>
    private Vector3[] _newVertices;
    private Color[] _newColors;
    private Vector2[] _newUV;
    private int[] _newTriangles;
    private List<GameObject> Locators;
    /// <summary>
    /// Uniform local scale set from the length; vertex offsets are divided by it so that widths
    /// stay in world units.
    /// </summary>
    private float _scale;
    private Mesh _mesh;
    private bool _animationPlaying;

    /// <summary>
    /// Set when a duration is given; _currentLifeTime is tweened from 0 to 1 over it and used as
    /// the gradient position.
    /// </summary>
    private float _lifeTime;
    private bool _isPersistent;
    private float _currentLifeTime;

    private const string ANIMATION_NAME_REACH = "Reach";
    private const string ANIMATION_NAME_RETRACT = "Retract";

    private Animator _animator;
    private MeshRenderer _meshRenderer;

    private void Awake()
    {
        Locators = new List<GameObject>();

        if(AnimationRoot != null)
        {
            // Only direct children whose names start with tendrilLocator are used, in child order,
            // and that order sets their place along the ribbon.
            foreach (Transform node in AnimationRoot.transform)
            {
                if (node.gameObject.name.StartsWith("tendrilLocator"))
                {
                    Locators.Add(node.gameObject);
                }
            }
        }
        else
        {
            Log.Error(this, "Animation root node not found");
        }

        MeshFilter filter = GetComponent<MeshFilter>();

        if(filter != null)
        {
            // MeshFilter.mesh gives this object its own mesh instance, which OnDestroy destroys.
            _mesh = GetComponent<MeshFilter>().mesh;

            if(_mesh == null)
            {
                Log.Error(this, "Mesh not found on " + gameObject.name);
            }
        }
        else
        {
            Log.Error(this, "Mesh filter not found on " + gameObject.name);
        }

        if (WidthAlongTendril == null)
        {
            // Fallback curve of zero width at both ends.
            WidthAlongTendril = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 0.0f));
        }

        if (AnimationRoot != null)
        {
            _animator = AnimationRoot.GetComponent<Animator>();

            if (_animator == null)
            {
                Log.Warning(this, "No animator found on node " + AnimationRoot.name);
            }
        }

        _meshRenderer = GetComponent<MeshRenderer>();

        if(_meshRenderer == null)
        {
            Log.Error(this, "Mesh Renderer not found on " + gameObject.name);
        }
    }

    /// <summary>
    /// Runs after the Animator has posed the locators this frame, so the mesh matches the current
    /// pose.
    /// </summary>
    private void LateUpdate()
    {
        if (_animationPlaying)
        {
            if (Locators != null)
            {
                _newVertices = new Vector3[Locators.Count * 2];
                _newColors = new Color[Locators.Count * 2];
                _newTriangles = new int[(Locators.Count - 1) * 6];
                _newUV = new Vector2[Locators.Count * 2];

                float currentLength = 0.0f;
                float step = 1.0f;
                if (Locators.Count != 0)
                {
                    step = 1.0f / Locators.Count;
                }

                for (int i = 0; i < Locators.Count; i++)
                {
                    Vector3 position = Locators[i].transform.localPosition;
                    // The locator's right axis, in this object's local space, is the direction in
                    // which the ribbon is widened.
                    Vector3 normal = transform.InverseTransformDirection(Locators[i].transform.right);
                    float width = WidthAlongTendril.Evaluate(currentLength) * TaperScale;

                    // Each side is offset by half the width divided by _scale. For example, width
                    // 0.5 at scale 2 gives 0.125 locally, which is 0.25 per side in world space.
                    // With a scale of 0 both vertices collapse onto the locator.
                    if (_scale != 0f)
                    {
                        _newVertices[i * 2] = position - normal * ((width / 2.0f) / _scale);
                        _newVertices[(i * 2) + 1] = position + normal * ((width / 2.0f) / _scale);
                    }
                    else
                    {
                        _newVertices[i * 2] = position;
                        _newVertices[(i * 2) + 1] = position;
                    }

                    Color nextColor = Color.white;

                    if(_isPersistent == false)
                    {
                        nextColor = ColorOverLifetime.Evaluate(_currentLifeTime) * StartColor;
                    }
                    else
                    {
                        nextColor = StartColor;
                    }

                    _newColors[i * 2] = nextColor;
                    _newColors[(i * 2) + 1] = nextColor;

                    // Each locator after the first closes a quad with the previous pair as two
                    // triangles; for i = 1 the indices are 0,1,3 and 0,3,2.
                    if (i != 0)
                    {
                        int triangleIndex = i - 1;
                        _newTriangles[(triangleIndex) * 6] = i * 2 - 2;
                        _newTriangles[(triangleIndex) * 6 + 1] = i * 2 - 1;
                        _newTriangles[(triangleIndex) * 6 + 2] = i * 2 + 1;
                        _newTriangles[(triangleIndex) * 6 + 3] = i * 2 - 2;
                        _newTriangles[(triangleIndex) * 6 + 4] = i * 2 + 1;
                        _newTriangles[(triangleIndex) * 6 + 5] = i * 2;
                    }

                    // v advances by i / Count times VTile, so four locators with VTile 1 give 0,
                    // 0.25, 0.5 and 0.75. currentLength steps the same way along the width curve.
                    float vPos = VOffset + (((float)i / (float)Locators.Count) * VTile);

                    _newUV[i * 2] = new Vector2(0.0f, vPos);
                    _newUV[i * 2 + 1] = new Vector2(1.0f, vPos);

                    currentLength += step;
                }

                // Vertices are assigned before triangles so that the new indices refer to existing
                // vertices.
                _mesh.vertices = _newVertices;
                _mesh.uv = _newUV;
                _mesh.triangles = _newTriangles;
                _mesh.colors = _newColors;
            }
            else
            {
                Log.Warning(this, "Could not create rainbow tendril geometry. Locator nodes not found");
            }
        }
    }

    /// <summary>
    /// A duration of exactly -1 marks the tendril as persistent, using StartColor unchanged. The
    /// length sets the scale as length / 10, so a length of 5 gives 0.5. The mesh is only rebuilt
    /// if an animator was found and the reach animation started. Lengths of 0 or less log an error
    /// and start nothing, though the lifetime tween still runs.
    /// </summary>
    public virtual void StartTendrilAnimation(float length, float duration = -1.0f, float delay = 0.0f)
    {
        if(duration == -1.0f)
        {
            _isPersistent = true;
        }
        else
        {
            _lifeTime = duration;
            LeanTween.value(gameObject, 0.0f, 1.0f, _lifeTime).setOnUpdate((float value) =>
            {
                _currentLifeTime = value;
            });
        }

        if (length > 0.0f)
        {
            _scale = length / 10.0f;
            transform.localScale = new Vector3(_scale, _scale, _scale);

            if (AnimationRoot != null)
            {
                AnimationRoot.SetActive(true);
                if (_animator != null)
                {
                    _animator.Play(ANIMATION_NAME_REACH);
                    _animationPlaying = true;
                }
            }
        }
        else
        {
            Log.Error(this, "Attempting to create a tendril with an invalid length " + length);
        }
    }

    /// <summary>
    /// Triggers the retract transition after delay, then destroys the object animationDuration
    /// seconds later.
    /// </summary>
    public void RetractTendril(float delay, float animationDuration)
    {
        LeanTween.delayedCall(gameObject, delay, () =>
        {
            if (_animator != null)
            {
                _animator.SetTrigger(ANIMATION_NAME_RETRACT);
            }

            LeanTween.delayedCall(gameObject, animationDuration, () =>
            {
                Destroy(gameObject);
            });
        });
    }

    public void SetVOffset(float offset)
    {
        VOffset = offset;
    }

    public void SetVTiling(float tiling)
    {
        VTile = tiling;
    }

    /// <summary>
    /// Sets _Speed on the shared material, so every renderer using that material is affected.
    /// </summary>
    public void SetVScrollSpeed(float speed)
    {
        if (_meshRenderer != null)
        {
            Material material = _meshRenderer.sharedMaterial;

            if (material != null)
            {
                material.SetFloat("_Speed", speed);
            }
        }
    }

    /// <summary>
    /// Cancels pending tweens, including the delayed destroy, then frees the mesh instance created
    /// by MeshFilter.mesh.
    /// </summary>
    void OnDestroy()
    {
        LeanTween.cancel(gameObject);

        if(_mesh != null)
        {
            _mesh.Clear();
            Destroy(_mesh);
        }
    }
}
