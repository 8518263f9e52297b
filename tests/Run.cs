// Test helper: a fresh start of the game in this process, as a new run of the example would be.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Run
{
	/// <summary>Destroys every object, gives the game's statics their first values again (as a new process would),
	/// points PlayerPrefs at a new file unless one is kept, then starts as the example does.</summary>
	public static void Start(string prefs = null)
	{
		PlayerLoop.Reset();
		// The prefs come first: the game's initializers read them (Data's ranks, planes and wings).
		PlayerPrefs.UseFile(prefs ?? Path.GetTempFileName());
		Type[] types = typeof(UI).Assembly.GetTypes();
		foreach (Type t in types)
			if (!t.IsGenericTypeDefinition)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		// Data's initializer fills other classes' tables (PlaneData.weapons), so it runs after their own initializers, as
		// on its first use in a new process. ConstructorInfo.Invoke skips a static constructor that already ran; a call
		// through its pointer runs it again.
		foreach (Type t in types)
			if (!t.IsGenericTypeDefinition && t.TypeInitializer != null && t != typeof(Data))
				unsafe { ((delegate*<void>)t.TypeInitializer.MethodHandle.GetFunctionPointer())(); }
		unsafe { ((delegate*<void>)typeof(Data).TypeInitializer.MethodHandle.GetFunctionPointer())(); }
		AndroidJavaObject.TestAnswersPaid = false;
		Program.Start();
	}

	/// <summary>Runs frames until the condition holds; false after max frames.</summary>
	public static bool Until(Func<bool> condition, int max = 2000)
	{
		for (int i = 0; i < max; i++)
		{
			if (condition()) return true;
			PlayerLoop.Frame();
		}
		return condition();
	}

	/// <summary>A field of the game's that the tests cannot see (internal or private); a Type for a static one.</summary>
	public static T Field<T>(object o, string field)
	{
		Type t = o as Type ?? o.GetType();
		return (T)t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o is Type ? null : o);
	}
}
