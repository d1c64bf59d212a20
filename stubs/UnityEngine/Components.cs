// A plain stand-in for the Unity engine's scripting API: the built-in components (Transform, Camera,
// colliders, renderers and materials, text, GUI textures, particles, audio) and the asset types.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform tParent;
		internal List<Transform> lChildren = new List<Transform>();
		private Vector3 v3LocalPosition;
		private Quaternion qLocalRotation = Quaternion.identity;
		private Vector3 v3LocalScale = Vector3.one;

		public Vector3 localPosition { get { return v3LocalPosition; } set { v3LocalPosition = value; } }

		// Parent rotation is left out of positions: parents translate and scale their children.
		public Vector3 position
		{
			get { return (object)tParent == null ? v3LocalPosition : tParent.position + Vector3.Scale(tParent.lossyScale, v3LocalPosition); }
			set { v3LocalPosition = (object)tParent == null ? value : Vector3.Unscale(value - tParent.position, tParent.lossyScale); }
		}

		public Quaternion rotation
		{
			get { return (object)tParent == null ? qLocalRotation : tParent.rotation * qLocalRotation; }
			set { qLocalRotation = (object)tParent == null ? value : Quaternion.Inverse(tParent.rotation) * value; }
		}

		public Vector3 localScale { get { return v3LocalScale; } set { v3LocalScale = value; } }
		public Vector3 lossyScale { get { return (object)tParent == null ? v3LocalScale : Vector3.Scale(tParent.lossyScale, v3LocalScale); } }

		// Setting the parent keeps the world position, rotation and scale.
		public Transform parent
		{
			get { return tParent; }
			set
			{
				if (ReferenceEquals(value, tParent))
				{
					return;
				}
				Vector3 v3Position = position;
				Quaternion qRotation = rotation;
				Vector3 v3Scale = lossyScale;
				if ((object)tParent != null)
				{
					tParent.lChildren.Remove(this);
				}
				tParent = value;
				if ((object)value != null)
				{
					value.lChildren.Add(this);
				}
				position = v3Position;
				rotation = qRotation;
				v3LocalScale = (object)value == null ? v3Scale : Vector3.Unscale(v3Scale, value.lossyScale);
			}
		}

		public int childCount { get { return lChildren.Count; } }

		public Transform GetChild(int index)
		{
			return lChildren[index];
		}

		public void Rotate(Vector3 axis, float angle)
		{
			qLocalRotation = qLocalRotation * Quaternion.AngleAxis(angle, axis);
		}

		internal void CopyLocal(Transform tSource)
		{
			v3LocalPosition = tSource.v3LocalPosition;
			qLocalRotation = tSource.qLocalRotation;
			v3LocalScale = tSource.v3LocalScale;
		}

		// The descendant at a "child/grandchild" name path ("" is this transform).
		internal Transform FindPath(string szPath)
		{
			Transform tNode = this;
			foreach (string szPart in szPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				tNode = tNode.lChildren.Find(tChild => tChild.name == szPart);
				if ((object)tNode == null)
				{
					return null;
				}
			}
			return tNode;
		}
	}

	/// <summary>
	/// Orthographic, looking straight down the world -y axis; screen up is world +z.
	/// </summary>
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5;

		public static Camera main
		{
			get
			{
				foreach (GameObject goObject in Runtime.lObjects)
				{
					Camera cCamera = goObject.tag == "MainCamera" ? goObject.camera : null;
					if ((object)cCamera != null && cCamera.enabled && goObject.Live)
					{
						return cCamera;
					}
				}
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }
		private float PixelsPerUnit { get { return Screen.height / (2 * orthographicSize); } }

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v3Camera = transform.position;
			float fX = v3Camera.x + (position.x - Screen.width * 0.5f) / PixelsPerUnit;
			float fZ = v3Camera.z + (position.y - Screen.height * 0.5f) / PixelsPerUnit;
			return new Ray(new Vector3(fX, 100000, fZ), new Vector3(0, -1, 0));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v3Camera = transform.position;
			return new Vector3(Screen.width * 0.5f + (position.x - v3Camera.x) * PixelsPerUnit, Screen.height * 0.5f + (position.z - v3Camera.z) * PixelsPerUnit, v3Camera.y - position.y);
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal Vector3 WorldCenter { get { return transform.position + Vector3.Scale(transform.lossyScale, center); } }
	}

	public class Renderer : Component
	{
		internal Material mMaterial;
		private bool bOwnMaterial;

		public bool enabled { get; set; } = true;

		// Each renderer gets its own copy of a material on first access, as the engine does.
		public Material material
		{
			get
			{
				if ((object)mMaterial == null || !bOwnMaterial)
				{
					mMaterial = (object)mMaterial == null ? new Material() : mMaterial.Copy();
					bOwnMaterial = true;
				}
				return mMaterial;
			}
			set
			{
				mMaterial = value;
				bOwnMaterial = false;
			}
		}

		internal override void ResetCopy()
		{
			bOwnMaterial = false;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	/// <summary>
	/// Unity's Material has no parameterless constructor, since its constructors take a shader or a
	/// material; here new Material() gives a white material with no texture.
	/// </summary>
	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }

		internal Material Copy()
		{
			return new Material { name = name, color = color, mainTexture = mainTexture };
		}
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
	}

	/// <summary>
	/// Placed by transform.position x and y as screen fractions plus pixelInset (origin bottom-left).
	/// </summary>
	public class GUITexture : Behaviour
	{
		public Rect pixelInset { get; set; }
		public Texture texture { get; set; }

		internal Vector3 ScreenCenter
		{
			get
			{
				Vector3 v3Position = transform.position;
				Rect rInset = pixelInset;
				return new Vector3(v3Position.x * Screen.width + rInset.x + rInset.width * 0.5f, v3Position.y * Screen.height + rInset.y + rInset.height * 0.5f, 0);
			}
		}
	}

	/// <summary>
	/// Particles are only counted: one more each frame while emitting (up to a cap), one fewer
	/// each frame once emission stops.
	/// </summary>
	public class ParticleEmitter : Component
	{
		private const int nMaxParticles = 20;
		private int nParticles;

		public bool emit { get; set; } = true;
		public int particleCount { get { return nParticles; } }

		internal override void Advance(float fDelta)
		{
			nParticles = emit ? Math.Min(nParticles + 1, nMaxParticles) : Math.Max(nParticles - 1, 0);
		}

		internal override void ResetCopy()
		{
			nParticles = 0;
		}
	}

	public class AudioClip : Object
	{
		private float fLength;

		/// <summary>
		/// Unity makes clips through AudioClip.Create; this stub instead has a public constructor
		/// that takes the name and a length in seconds.
		/// </summary>
		public AudioClip(string name, float length)
		{
			this.name = name;
			fLength = length;
		}

		public float length { get { return fLength; } }
	}

	public class AudioSource : Behaviour
	{
		private bool bPlaying;
		private float fTime;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool loop { get; set; }
		public int priority { get; set; } = 128;
		public bool isPlaying { get { return bPlaying; } }

		public void Play()
		{
			bPlaying = (object)clip != null;
			fTime = 0;
		}

		public void Stop()
		{
			bPlaying = false;
			fTime = 0;
		}

		internal override void Advance(float fDelta)
		{
			if (!bPlaying)
			{
				return;
			}
			fTime += fDelta;
			if (fTime >= clip.length)
			{
				bPlaying = loop && clip.length > 0;
				fTime = bPlaying ? fTime % clip.length : 0;
			}
		}

		internal override void ResetCopy()
		{
			bPlaying = false;
			fTime = 0;
		}
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		/// <summary>
		/// The width and height are ignored here, whereas a Unity Texture2D keeps them as its size.
		/// </summary>
		public Texture2D(int width, int height)
		{
		}
	}

	public class Font : Object
	{
	}
}
