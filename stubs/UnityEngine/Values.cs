// Stand-in for the game's engine (UnityEngine), plain: values that only carry data.
namespace UnityEngine;

public struct Vector2
{
    public float x, y;

    public static Vector2 zero => default;
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero => default;
}

public struct Quaternion
{
    /// <summary>
    /// Has no fields here, unlike Unity's (0, 0, 0, 1); TRS here ignores rotation anyway.
    /// </summary>
    public static Quaternion identity => default;
}

// Keeps a translation and a scale; rotation plays no part on a text screen.
public struct Matrix4x4
{
    private Vector3 _position, _scale;

    public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
    {
        return new Matrix4x4 { _position = pos, _scale = s };
    }

    internal static Matrix4x4 identity => TRS(Vector3.zero, Quaternion.identity, new Vector3(1, 1, 1));

    internal Rect Apply(Rect r)
    {
        return new Rect(r.x * _scale.x + _position.x, r.y * _scale.y + _position.y, r.width * _scale.x, r.height * _scale.y);
    }
}

public struct Rect
{
    public float x, y, width, height;

    public Rect(float x, float y, float width, float height)
    {
        this.x = x;
        this.y = y;
        this.width = width;
        this.height = height;
    }

    public float xMax => x + width;
}

public class RectOffset
{
    /// <summary>
    /// Drops its values, unlike Unity's RectOffset, which keeps them as its four sides.
    /// </summary>
    public RectOffset(int left, int right, int top, int bottom)
    {
    }
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a = 1f)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public static Color white => new Color(1, 1, 1);
    public static Color black => new Color(0, 0, 0);
}

public class Texture2D : Object
{
    public Texture2D(int width, int height)
    {
        this.width = width;
        this.height = height;
    }

    public int width { get; }
    public int height { get; }

    public void SetPixel(int x, int y, Color color)
    {
    }

    public void Apply()
    {
    }
}

public class Sprite : Object
{
    public Texture2D texture { get; set; }
    public Rect textureRect { get; set; }
}

public enum TextAnchor
{
    MiddleLeft,
    MiddleRight,
}

public enum FontStyle
{
    Normal,
    Bold,
}
