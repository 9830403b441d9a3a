// Stand-in for the Unity engine, which can't run here: a plain scene of GameObjects with no
// rendering, physics or editor, holding only the members that the scripts, example and tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class SerializeField : Attribute { }

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => default;
		public float sqrMagnitude => x * x + y * y + z * z;
		public Vector3 normalized => sqrMagnitude > 0 ? this / MathF.Sqrt(sqrMagnitude) : zero;
		public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float f) => new(a.x * f, a.y * f, a.z * f);
		public static Vector3 operator /(Vector3 a, float f) => new(a.x / f, a.y / f, a.z / f);
		public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
	}

	public struct Quaternion
	{
		public static Quaternion identity => default;
	}

	public record struct Color(float r, float g, float b, float a = 1)
	{
		public static Color black => new(0, 0, 0);
		public static Color yellow => new(1, 1, 0);
		public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
	}

	public static class Random
	{
		private static readonly System.Random rng = new();
		public static int Range(int min, int max) => rng.Next(min, max);
		public static float Range(float min, float max) => min + (max - min) * rng.Next((1 << 24) + 1) / (1 << 24);
	}

	public static class Time
	{
		/// <summary>
		/// A fixed step of 0.02, unlike Unity, which reports the measured frame time.
		/// </summary>
		public static float deltaTime => 0.02f;
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawWireSphere(Vector3 center, float radius) => Console.WriteLine($"{color} wire sphere at {center}, radius {radius}");
		public static void DrawWireCube(Vector3 center, Vector3 size) => Console.WriteLine($"{color} wire cube at {center}, size {size}");
	}

	public class Object
	{
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
		{
			// Components are shallow copies, so list fields stay shared with the original, unlike
			// Unity, which copies serialized data.
			var go = new GameObject { active = original.active };
			go.transform.parent = parent;
			go.transform.position = position;
			foreach (var c in original.components)
				go.Add((Component)c.MemberwiseClone());
			return go;
		}

		public static T[] FindObjectsOfType<T>() => GameObject.scene.Where(g => g.active).SelectMany(g => g.components.OfType<T>()).ToArray();

		/// <summary>
		/// A component passed here is ignored, and a GameObject is removed at once, unlike Unity,
		/// which destroys components too and defers the removal to the end of the frame.
		/// </summary>
		public static void Destroy(Object obj) => GameObject.scene.Remove(obj as GameObject);
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> scene = new();
		internal readonly List<Component> components = new();
		internal bool active = true;

		public GameObject() => scene.Add(this);

		public Transform transform { get; } = new();

		public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

		internal Component Add(Component c)
		{
			c.gameObject = this;
			c.awoken = false;
			components.Add(c);
			if (active) Awake(c);
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public void SetActive(bool value)
		{
			active = value;
			if (value) components.ForEach(Awake);
		}

		public void SendMessage(string methodName)
		{
			foreach (var c in components)
				Call(c, methodName);
		}

		private static void Call(Component c, string methodName) =>
			c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, null);

		private void Awake(Component c)
		{
			if (c.awoken) return;
			c.awoken = true;
			Call(c, "Awake");
		}
	}

	public class Component : Object
	{
		internal bool awoken;
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
	}

	public class MonoBehaviour : Component { }

	public class Transform
	{
		public Transform parent;
		public Vector3 localPosition;

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.TransformPoint(localPosition);
			set => localPosition = parent == null ? value : value - parent.position;
		}

		/// <summary>
		/// Only adds the offset, unlike Unity, which also applies rotation and scale.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p) => position + p;
	}
}
