// Stand-in for the Unity engine's message dispatch: calls a script's method by name, public or not, logging what it throws.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	internal static class Messages {
		static Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

		public static MethodInfo Find(Type type, string methodName, bool withValue) {
			string key = type.FullName + ":" + methodName + ":" + withValue;
			MethodInfo found;
			if (cache.TryGetValue(key, out found)) {
				return found;
			}
			for (Type t = type; t != null && found == null; t = t.BaseType) {
				MethodInfo oneParam = null;
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != methodName || m.IsGenericMethodDefinition) {
						continue;
					}
					int count = m.GetParameters().Length;
					if (count == 0 && !withValue) {
						found = m;
						break;
					}
					if (count == 1) {
						oneParam = m;
					}
				}
				if (found == null) {
					found = oneParam;
				}
				if (found == null && withValue) {
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (m.Name == methodName && m.GetParameters().Length == 0) {
							found = m;
						}
					}
				}
			}
			cache[key] = found;
			return found;
		}

		/// Calls the method if the script has it; true if it did.
		public static bool Send(Component target, string methodName, object value) {
			MethodInfo method = Find(target.GetType(), methodName, value != null);
			if (method == null) {
				return false;
			}
			Invoke(target, method, value);
			return true;
		}

		/// Calls the method if the script has it and hands back what it returned.
		public static object Call(Component target, string methodName, object value) {
			MethodInfo method = Find(target.GetType(), methodName, value != null);
			return method == null ? null : Invoke(target, method, value);
		}

		static object Invoke(Component target, MethodInfo method, object value) {
			ParameterInfo[] parameters = method.GetParameters();
			object[] args = null;
			if (parameters.Length == 1) {
				args = new object[] { value ?? (parameters[0].ParameterType.IsValueType ? Activator.CreateInstance(parameters[0].ParameterType) : null) };
			}
			try {
				return method.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
			} catch (Exception e) {
				Debug.LogException(e);
			}
			return null;
		}
	}
}
