// Stand-in for the Unity engine's SerializeField attribute: a private field the editor keeps and fills.
using System;

namespace UnityEngine {

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {
	}
}
