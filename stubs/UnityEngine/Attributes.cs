// Stand-ins for Unity's script attributes (engine stand-in; SerializeField and RequireComponent have effects).
using System;

namespace UnityEngine {
[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute {}
[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute {}
[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute {
	public readonly float min, max;
	public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
}
[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute {}
[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute {
	/// <summary>
	/// The menu name is dropped here, while Unity keeps it for the component menu.
	/// </summary>
	public AddComponentMenu(string menuName) {}
}
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute {
	internal readonly Type[] types;
	public RequireComponent(Type requiredComponent) { types = new Type[] { requiredComponent }; }
	public RequireComponent(Type requiredComponent, Type requiredComponent2) { types = new Type[] { requiredComponent, requiredComponent2 }; }
}
}
