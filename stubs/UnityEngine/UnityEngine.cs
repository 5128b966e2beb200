// Stand-in for the Unity engine and editor (not rebuilt here): only the members that the
// project's scripts call. The GUI calls write what they draw as text lines on standard output;
// a host presses the next button drawn by setting GUILayout.press.
using System;

namespace UnityEngine
{
    public class Object
    {
    }

    public class MonoBehaviour : Object
    {
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public static Vector2 zero => new Vector2(0f, 0f);

        public Vector2(float _x, float _y)
        {
            x = _x;
            y = _y;
        }

        public override string ToString() => $"({x}, {y})";
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public static Vector3 zero => new Vector3(0f, 0f, 0f);

        public Vector3(float _x, float _y, float _z)
        {
            x = _x;
            y = _y;
            z = _z;
        }

        public override string ToString() => $"({x}, {y}, {z})";
    }

    /// <summary>
    /// This struct is empty, while Unity's Vector4 has x, y, z and w fields.
    /// </summary>
    public struct Vector4
    {
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public Quaternion(float _x, float _y, float _z, float _w)
        {
            x = _x;
            y = _y;
            z = _z;
            w = _w;
        }

        public override string ToString() => $"({x}, {y}, {z}, {w})";
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
        /// <summary>
        /// Yellow here is (1, 1, 0, 1); Unity's Color.yellow is (1, 0.92, 0.016, 1).
        /// </summary>
        public static Color yellow => new Color(1f, 1f, 0f, 1f);

        public Color(float _r, float _g, float _b, float _a)
        {
            r = _r;
            g = _g;
            b = _b;
            a = _a;
        }

        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    public static class GUI
    {
        public static Color color = new Color(1f, 1f, 1f, 1f);
    }

    public static class GUILayout
    {
        /// <summary>Set by the host: the next button drawn reports a press.</summary>
        public static bool press;

        public static void Label(string _text)
        {
            Console.WriteLine($"label {GUI.color}: {_text}");
        }

        public static bool Button(string _text)
        {
            bool pressed = press;
            press = false;
            Console.WriteLine(pressed ? $"button [{_text}] pressed" : $"button [{_text}]");
            return pressed;
        }
    }
}

namespace UnityEditor
{
    public class CustomEditor : Attribute
    {
        /// <summary>
        /// The inspected type is ignored here, whereas Unity uses it to choose the editor for that
        /// type.
        /// </summary>
        public CustomEditor(Type _inspectedType)
        {
        }
    }

    public class Editor : UnityEngine.Object
    {
        public UnityEngine.Object target;

        public virtual void OnInspectorGUI()
        {
        }
    }

    public static class EditorGUILayout
    {
        /// <summary>
        /// Layout groups do nothing in this build, whereas Unity opens and closes real groups.
        /// </summary>
        public static void BeginVertical()
        {
        }

        public static void EndVertical()
        {
        }

        public static void BeginHorizontal()
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void LabelField(string _label)
        {
            UnityEngine.GUILayout.Label(_label);
        }
    }
}
