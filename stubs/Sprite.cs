// Stand-in for the game's 2D sprite component (the packed-sprite plugin class named Sprite, not
// UnityEngine.Sprite), which is not in the repository. Only what the scripts call: the tint (color,
// SetColor, ColorUpdate), the size (width, height) and the texture rectangle (SetLowerLeftPixel,
// SetPixelDimensions, SetLeftPixel). Nothing is drawn: it keeps its state so the host and tests can
// read it, and the tint is also put on the object's renderer material.
// It is an engine-side component (a Behaviour, not a script): a lookup of one the scenes would hold makes
// a blank one, as for the engine's own components.
using UnityEngine;

public class Sprite : Behaviour
{
	// The tint. Scripts may set it directly and then call ColorUpdate.
	public Color color = Color.white;

	// The size in world units.
	public float width;
	public float height;

	// The texture rectangle in pixels: its lower left corner and its size.
	public Vector2 lowerLeftPixel;
	public Vector2 pixelDimensions;

	public void SetColor(Color c)
	{
		color = c;
		ColorUpdate();
	}

	// Applies color, so a reader of renderer.material.color sees the tint.
	public void ColorUpdate()
	{
		Renderer r = gameObject.renderer;
		if (r != null && r.material != null) {
			r.material.color = color;
		}
	}

	public void SetLowerLeftPixel(Vector2 v)
	{
		lowerLeftPixel = v;
	}

	public void SetLowerLeftPixel(float x, float y)
	{
		lowerLeftPixel = new Vector2(x, y);
	}

	public void SetPixelDimensions(int w, int h)
	{
		pixelDimensions = new Vector2(w, h);
	}

	// Recomputes the texture coordinates from lowerLeftPixel and pixelDimensions; with nothing drawn
	// there is nothing to recompute, and the state above already holds the rectangle.
	public void SetLeftPixel()
	{
	}
}
