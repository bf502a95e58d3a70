// Stands in for the Unity engine's API: vectors, rectangles, colours and maths.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1);
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
    }

    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color color)
        {
            return Hex(color.r) + Hex(color.g) + Hex(color.b);
        }

        public static string ToHtmlStringRGBA(Color color)
        {
            return ToHtmlStringRGB(color) + Hex(color.a);
        }

        private static string Hex(float channel)
        {
            return ((int)Math.Round(Mathf.Clamp01(channel) * 255)).ToString("X2");
        }
    }

    public static class Mathf
    {
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Abs(float f) => Math.Abs(f);
        public static float Ceil(float f) => MathF.Ceiling(f);
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
    }

    /// <summary>
    /// A gradient between two colours.
    /// </summary>
    public class Gradient
    {
        private readonly Color _start;
        private readonly Color _end;

        /// <summary>
        /// Unity's Gradient has no such constructor and blends any number of colour and alpha keys
        /// set on it. This stub blends straight from start to end.
        /// </summary>
        public Gradient(Color start, Color end)
        {
            _start = start;
            _end = end;
        }

        public Color Evaluate(float time)
        {
            var t = Mathf.Clamp01(time);
            return new Color(
                _start.r + (_end.r - _start.r) * t,
                _start.g + (_end.g - _start.g) * t,
                _start.b + (_end.b - _start.b) * t,
                _start.a + (_end.a - _start.a) * t);
        }
    }
}
