// Stand-in for the Unity engine: TextMesh, textures, render textures and sprites, which keep their values and draw nothing.
namespace UnityEngine
{
	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class TextMesh : Component
	{
		private string m_Text = "";
		private Color m_Color = Color.white;

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}

	public class Texture : Object
	{
		protected int m_Width;
		protected int m_Height;

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public int anisoLevel { get; set; } = 1;
		// Counts the times the texture's pixels were changed (ReadPixels, rendering) and uploaded (Apply).
		public uint updateCount { get; protected set; }

		// Pixels, row by row from the bottom left.
		internal Color32[] pixels;

		internal Color32 PixelAt(int x, int y)
		{
			if (pixels == null || x < 0 || y < 0 || x >= m_Width || y >= m_Height) return new Color32(0, 0, 0, 255);
			return pixels[y * m_Width + x];
		}
	}

	public class Texture2D : Texture
	{
		private readonly TextureFormat m_Format;
		private readonly bool m_MipChain;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_Width = width;
			m_Height = height;
			m_Format = textureFormat;
			m_MipChain = mipChain;
			pixels = new Color32[width * height];
		}

		public TextureFormat format { get { return m_Format; } }
		public int mipmapCount { get { return m_MipChain ? 1 + (int)System.Math.Floor(System.Math.Log(System.Math.Max(1, System.Math.Max(m_Width, m_Height)), 2)) : 1; } }

		// Copies the rectangle of the active render texture (or of the screen, when none is active) into this
		// texture at (destX, destY). Nothing is ever drawn here, so the screen reads as opaque black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture from = RenderTexture.active;
			int sx = (int)source.x;
			int sy = (int)source.y;
			int w = (int)source.width;
			int h = (int)source.height;
			for (int y = 0; y < h; y++)
			{
				int ty = destY + y;
				if (ty < 0 || ty >= m_Height) continue;
				for (int x = 0; x < w; x++)
				{
					int tx = destX + x;
					if (tx < 0 || tx >= m_Width) continue;
					Color32 c = from != null ? from.PixelAt(sx + x, sy + y) : new Color32(0, 0, 0, 255);
					if (m_Format == TextureFormat.RGB24) c.a = 255;
					pixels[ty * m_Width + tx] = c;
				}
			}
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			ReadPixels(source, destX, destY);
		}

		public Color GetPixel(int x, int y)
		{
			x = Mathf.Clamp(x, 0, m_Width - 1);
			y = Mathf.Clamp(y, 0, m_Height - 1);
			return PixelAt(x, y);
		}

		// Uploads the pixels to the graphics card; there is none, so this only counts the update.
		public void Apply()
		{
			updateCount++;
		}

		public void Apply(bool updateMipmaps)
		{
			Apply();
		}
	}

	public class RenderTexture : Texture
	{
		private int m_Depth;

		public RenderTexture(int width, int height, int depth)
		{
			m_Width = width;
			m_Height = height;
			m_Depth = depth;
			pixels = new Color32[width * height];
			for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color32(0, 0, 0, 255);
		}

		// The render target that ReadPixels copies from; null is the screen.
		public static RenderTexture active { get; set; }

		public int depth { get { return m_Depth; } set { m_Depth = value; } }
		public bool useMipMap { get; set; }
	}

	public sealed class Sprite : Object
	{
		private Texture2D m_Texture;
		private Rect m_Rect;
		private Vector2 m_Pivot;
		private float m_PixelsPerUnit = 100f;

		private Sprite()
		{
		}

		// A sprite over a texture (which may be null for a blank placeholder); pivot is relative to rect (0..1).
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s.m_Texture = texture;
			s.m_Rect = rect;
			s.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.m_PixelsPerUnit = pixelsPerUnit;
			return s;
		}

		public Texture2D texture { get { return m_Texture; } }
		public Rect rect { get { return m_Rect; } }
		// In pixels from the rect's bottom left, as Unity reports it.
		public Vector2 pivot { get { return m_Pivot; } }
		public float pixelsPerUnit { get { return m_PixelsPerUnit; } }
	}
}
