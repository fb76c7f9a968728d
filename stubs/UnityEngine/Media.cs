// Stand-in for the Unity engine's audio, particles, cameras, projectors, lights, meshes, text
// meshes, renderers and materials (UnityEngine). They hold their state and render nothing; art is
// blank.
using System.Collections.Generic;

namespace UnityEngine {

	public class AudioClip : Object {
		public float length;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public float time;
		public float dopplerLevel = 1;
		public bool isPlaying { get; private set; }

		public void Play () { isPlaying = true; time = 0; }
		public void Stop () { isPlaying = false; }
		public void PlayOneShot (AudioClip oneShot) { isPlaying = true; }
	}

	public class ParticleSystem : Component {
		public float startLifetime = 5;
		public float startSpeed = 5;
		public float startSize = 1;
		public float emissionRate = 10;
		public float gravityModifier;
		public bool isPlaying { get; private set; }
		public bool isStopped { get { return !isPlaying; } }

		public void Play () { isPlaying = true; }
		public void Stop () { isPlaying = false; }
		public void Clear () { }
	}

	public class Projector : Behaviour {
		public float nearClipPlane = 0.1f;
		public float farClipPlane = 100;
		public float aspectRatio = 1;
	}

	public class Light : Behaviour { }

	public class Camera : Behaviour {
		public float fieldOfView = 60;
		public float nearClipPlane = 0.3f;
		public float orthographicSize = 5;

		/// <summary>
		/// Maps a viewport point (0..1 across, z the distance ahead) through the camera's pose and
		/// field of view.
		/// </summary>
		public Vector3 ViewportToWorldPoint (Vector3 position) {
			float h = 2 * position.z * Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float w = h * Screen.width / Screen.height;
			return transform.position + transform.forward * position.z + transform.right * ((position.x - 0.5f) * w) + transform.up * ((position.y - 0.5f) * h);
		}
	}

	public class TextMesh : Component {
		public string text = string.Empty;
	}

	public class Texture : Object { }

	public class Texture2D : Texture { }

	public class Material : Object {
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public Texture mainTexture;

		internal Material () { }
		public Material (Material source) {
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			mainTexture = source.mainTexture;
		}

		public void SetColor (string propertyName, Color color) { colors[propertyName] = color; }
		public Color GetColor (string propertyName) { return colors.TryGetValue(propertyName, out Color c) ? c : new Color(0, 0, 0, 0); }
		public void SetFloat (string propertyName, float value) { floats[propertyName] = value; }
		public float GetFloat (string propertyName) { return floats.TryGetValue(propertyName, out float f) ? f : 0; }
	}

	public class Renderer : Component {
		Material shared;

		/// <summary>
		/// The getter hands back the one stored object, or a new blank Material, so renderers
		/// assigned the same material share its colours and floats; Unity's renderer.material
		/// instead clones a shared material on first access so that edits stay on that renderer.
		/// </summary>
		public Material material {
			get { return shared ?? (shared = new Material()); }
			set { shared = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];

		public void RecalculateNormals () { }
		public void RecalculateBounds () { }
	}

	public class MeshFilter : Component {
		Mesh shared;

		public Mesh mesh {
			get { return shared ?? (shared = new Mesh()); }
			set { shared = value; }
		}
	}
}
