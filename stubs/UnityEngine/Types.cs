// Stand-in for Unity's value types, attributes, logging, input, camera and assets.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A 2D point.
    /// </summary>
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

    /// <summary>
    /// A 3D point or scale.
    /// </summary>
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);

        public static Vector3 one => new Vector3(1, 1, 1);
    }

    /// <summary>
    /// A rotation; nothing here turns, so it holds no angles.
    /// </summary>
    public struct Quaternion
    {
    }

    /// <summary>
    /// Maths helpers.
    /// </summary>
    public static class Mathf
    {
        public static int Clamp(int value, int min, int max)
        {
            return Math.Clamp(value, min, max);
        }

        public static float Clamp(float value, float min, float max)
        {
            return Math.Clamp(value, min, max);
        }

        public static int RoundToInt(float value)
        {
            return (int)Math.Round(value);
        }
    }

    /// <summary>
    /// Writes the game's log lines to standard output.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    /// <summary>
    /// Marks a private field that the scene sets.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeFieldAttribute : Attribute
    {
    }

    /// <summary>
    /// Inspector spacing; nothing to show here.
    /// </summary>
    public class SpaceAttribute : Attribute
    {
    }

    /// <summary>
    /// Inspector heading; nothing to show here.
    /// </summary>
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    /// <summary>
    /// Mouse state. The host presses the button at a point for the next frame.
    /// </summary>
    public static class Input
    {
        private static int _pressedFrame = -1;

        public static Vector3 mousePosition;

        public static void Press(Vector3 position)
        {
            mousePosition = position;
            _pressedFrame = Engine.FrameCount + 1;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && _pressedFrame == Engine.FrameCount;
        }
    }

    /// <summary>
    /// The scene's camera; screen and world points are the same here.
    /// </summary>
    public class Camera : Behaviour
    {
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    /// <summary>
    /// A picture asset, known by its name.
    /// </summary>
    public class Sprite : Object
    {
    }

    /// <summary>
    /// A sound asset, known by its name.
    /// </summary>
    public class AudioClip : Object
    {
    }

    /// <summary>
    /// A text file asset.
    /// </summary>
    public class TextAsset : Object
    {
        public string text;
    }
}
