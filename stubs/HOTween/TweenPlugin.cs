// Stands in for HOTween's property plugins (Holoville.HOTween.Plugins.Core): one tweened field or property by name.
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween.Plugins.Core
{
	public sealed class TweenPlugin
	{
		const BindingFlags Flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
		readonly object target, value;
		readonly bool relative, euler;
		readonly PropertyInfo property;
		readonly FieldInfo field;
		object start, end;

		internal TweenPlugin(object target, string name, object value, bool relative)
		{
			this.target = target;
			this.relative = relative;
			for (System.Type t = target.GetType(); t != null && property == null && field == null; t = t.BaseType)
			{
				property = t.GetProperty(name, Flags);
				if (property == null) field = t.GetField(name, Flags);
			}
			if (property == null && field == null)
				throw new System.ArgumentException("HOTween: " + target.GetType().Name + " has no field or property " + name);
			System.Type type = property != null ? property.PropertyType : field.FieldType;
			euler = type == typeof(Quaternion);
			if (value is Vector2 && type == typeof(Vector3)) value = (Vector3)(Vector2)value;
			this.value = value;
		}

		object Get()
		{
			object v = property != null ? property.GetValue(target) : field.GetValue(target);
			return euler ? ((Quaternion)v).eulerAngles : v;
		}

		void Set(object v)
		{
			if (euler) v = Quaternion.Euler((Vector3)v);
			if (property != null) property.SetValue(target, v); else field.SetValue(target, v);
		}

		internal void Startup(bool isFrom)
		{
			object current = Get(), other = relative ? Lerp(current, value, 1f, true) : value;
			if (isFrom) { start = other; end = current; Set(start); }
			else { start = current; end = other; }
		}

		internal void Apply(float t) { Set(Lerp(start, end, t, false)); }

		// a + (b - a) * t, or a + b when adding.
		static object Lerp(object a, object b, float t, bool add)
		{
			switch (a)
			{
				case float f: { float g = (float)b; return add ? f + g : f + (g - f) * t; }
				case Vector2 v: { Vector2 w = (Vector2)b; return add ? v + w : v + (w - v) * t; }
				case Vector3 v: { Vector3 w = (Vector3)b; return add ? v + w : v + (w - v) * t; }
				case Color c:
				{
					Color d = (Color)b;
					if (add) return new Color(c.r + d.r, c.g + d.g, c.b + d.b, c.a + d.a);
					return new Color(c.r + (d.r - c.r) * t, c.g + (d.g - c.g) * t, c.b + (d.b - c.b) * t, c.a + (d.a - c.a) * t);
				}
				// Only float, Vector2, Vector3 and Color are tweened (Quaternion through Euler
				// angles), while HOTween also has plugins for int, Vector4, Rect and string, which
				// throw here.
				default: throw new System.NotSupportedException("HOTween: cannot tween a " + a.GetType().Name);
			}
		}
	}
}
