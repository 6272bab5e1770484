// Stand-in for the Unity engine's HideInInspector attribute: a serialized field the editor does not show.
using System;

namespace UnityEngine {

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute {
	}
}
