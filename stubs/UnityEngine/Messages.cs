// Stand-in for the Unity engine's message dispatch: calls a script's method by name, public or not, logging what it throws.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	internal static class Messages {
		static Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

		/// The parameterless method of that name declared on the type or the nearest base that has one.
		static MethodInfo Find(Type type, string methodName) {
			string key = type.FullName + ":" + methodName;
			MethodInfo found;
			if (cache.TryGetValue(key, out found)) {
				return found;
			}
			for (Type t = type; t != null && found == null; t = t.BaseType) {
				found = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			}
			cache[key] = found;
			return found;
		}

		/// Calls the method if the script has it; true if it did.
		public static bool Send(Component target, string methodName) {
			MethodInfo method = Find(target.GetType(), methodName);
			if (method != null) {
				Invoke(target, method);
			}
			return method != null;
		}

		/// Calls the method if the script has it and hands back what it returned.
		public static object Call(Component target, string methodName) {
			MethodInfo method = Find(target.GetType(), methodName);
			return method == null ? null : Invoke(target, method);
		}

		static object Invoke(Component target, MethodInfo method) {
			try {
				return method.Invoke(target, null);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
			} catch (Exception e) {
				Debug.LogException(e);
			}
			return null;
		}
	}
}
