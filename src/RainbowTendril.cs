/*
 * Builds a tapered ribbon mesh that follows a set of animated locator objects. Awake collects the
 * locators and the mesh. StartTendrilAnimation scales the object from the requested length, plays
 * the reach animation and sets _animationPlaying. From then on LateUpdate rebuilds the vertex, UV
 * and triangle arrays every frame from the locators' current positions. OnDestroy clears and
 * destroys the mesh.
 */
using System.Collections.Generic;
using UnityEngine;

public class RainbowTendril : MonoBehaviour
{
	public float Width;
	public float TaperAmount;
	public GameObject AnimationRoot;
	private Vector3[]                 _newVertices;
	private Vector2[]                 _newUV;
	private int[] _newTriangles;
	/// <summary>
	/// Holds the direct children of AnimationRoot whose names start with tendrilLocator, in child
	/// order. That order fixes the order of the ribbon segments.
	/// </summary>
	private List<GameObject> Locators;
	/// <summary>
	/// Set to length / 10 by StartTendrilAnimation. Before that it is 0, but LateUpdate builds
	/// nothing then.
	/// </summary>
	private float            _scale;
	private Mesh _mesh;
	private bool             _animationPlaying = false;
	
	// Use this for initialization
	private void Awake()
	{
		Locators = new List<GameObject>();
		
		if ( AnimationRoot != null )
		{
			foreach ( Transform childTransform in AnimationRoot.transform )
			{
				if ( childTransform.gameObject.name.StartsWith( "tendrilLocator" ) )
				{
					Locators.Add( childTransform.gameObject );
				}
			}
		}
		else
		{
			Log.Error( this, "Animation root node not found" );
		}

		var meshRenderer = GetComponent<MeshFilter>();
		
		if ( meshRenderer != null )
		{
			_mesh = GetComponent<MeshFilter>().mesh;
			if ( _mesh == null )
			{
				Log.Error( this, "Mesh not found on " + gameObject.name );
			}
		}
		else
		{
			Log.Error( this, "Mesh filter not found on " + gameObject.name);
		}
	}

	// Update is called once per frame
	private void LateUpdate()
	{
		// Running in LateUpdate means the locators already hold this frame's animated positions.
		if ( _animationPlaying )
		{
			if ( Locators != null )
			{
				// Each locator gives two side vertices, and each pair of neighbouring locators
				// gives one quad of six indices. Four locators, for example, give 8 vertices and
				// 18 indices.
				_newVertices = new Vector3[Locators.Count * 2];
				_newTriangles = new int[( Locators.Count - 1 ) * 6];
				_newUV = new Vector2[Locators.Count * 2];

				float offset = 0;
				for ( int i = 0; i < Locators.Count; i++ )
				{
					Vector3 vertexOriginalPos = Locators[i].transform.localPosition;
					// The locator's right axis, expressed in this object's local space, is the
					// sideways direction of the ribbon at that point.
					Vector3 localPerpendicularDir = transform.InverseTransformDirection( Locators[i].transform.right );
				
					// The half-width grows by TaperAmount per locator. Dividing by _scale cancels
					// the uniform localScale, so after scaling the half-width is Width / 2 +
					// offset. With Width 2 and TaperAmount 0.1, locator 3 gets a half-width of
					// 1.3.
					_newVertices[i * 2] = vertexOriginalPos - ( localPerpendicularDir * ( Width / 2 + offset ) / _scale );
					_newVertices[( i * 2 ) + 1] = vertexOriginalPos + ( localPerpendicularDir * ( Width / 2 + offset ) / _scale );
                
					if ( i != 0 )
					{
						int index = i - 1;
						// Forms the quad between locators i-1 and i; for i = 1 the triangles are
						// (0, 1, 3) and (0, 3, 2).
						_newTriangles[index * 6]     = ( ( i * 2 ) - 2 );
						_newTriangles[index * 6 + 1] = ( ( i * 2 ) - 1 );
						_newTriangles[index * 6 + 2] = ( ( i * 2 ) + 1 );
						_newTriangles[index * 6 + 3] = ( ( i * 2 ) - 2 );
						_newTriangles[index * 6 + 4] = ( ( i * 2 ) + 1 );
						_newTriangles[index * 6 + 5] = ( i * 2 );
					}

					// V alternates between 1 and 0 per locator, so the texture spans one segment
					// and runs back over the next. U is 0 on one edge and 1 on the other.
					if ( i % 2 == 0 )
					{
						_newUV[i * 2]     = new Vector2( 0, 1 );
						_newUV[i * 2 + 1] = new Vector2( 1, 1 );
					}
					else
					{
						_newUV[i * 2]     = new Vector2( 0, 0 );
						_newUV[i * 2 + 1] = new Vector2( 1, 0 );
					}
					offset += TaperAmount;
				}

				// Vertices go in before triangles so the new indices always refer to vertices the
				// mesh already holds.
				_mesh.vertices = _newVertices;
				_mesh.uv = _newUV;
				_mesh.triangles = _newTriangles;
			}
			else
			{
				Log.Error( this, "Could not create rainbow tendril geometry. Locator nodes not found" );
			}
		}
	}

	public void StartTendrilAnimation( float length, float duration )
	{
		if ( length > 0 )
		{
			// A length of 25, for example, gives a _scale of 2.5 on all three axes.
			_scale = length / 10;
			transform.localScale = new Vector3( _scale, _scale, _scale );

			AnimationRoot.SetActive( true );
			Animation animation = AnimationRoot.GetComponent<Animation>();
			if ( animation != null )
			{
				// Sets the playback speed to 1 / duration, so a duration of 2 plays TendrilReach
				// at half speed.
				animation["TendrilReach"].speed = 1f / duration;
				animation.Play();
				// Only from this point does LateUpdate start rebuilding the geometry.
				_animationPlaying = true;
			}
			else
			{
				Log.Error( this, "No animation found on node " + AnimationRoot.name );
			}
		}
		else
		{
			Log.Error( this, "Attempting to create a tendril with an invalid length " + length );
		}
	}

	private void OnDestroy()
	{
		_mesh.Clear();
		Destroy(_mesh);
	}
}
