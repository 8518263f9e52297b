using System;
using UnityEngine;
using Xunit;

public class RoundEndTests
{
	static T F<T>(object o, string f)
	{
		var fi = o.GetType().GetField(f, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
		return (T)fi.GetValue(o);
	}
	static float Hp() { return F<float>(F<object>(Player.Instance, "life"), "hp"); }
	void Log(string s) { System.IO.File.AppendAllText("/tmp/p4/explore.txt", s + "\n"); }

	static void DeathEffect()
	{
		GameObject death = (GameObject)Resources.Load("Prefabs/Effect/Death");
		for (int i = 0; i < 3; i++)
		{
			Transform part = death.transform.Find("+");
			part.name = "" + i;
			part.gameObject.AddComponent<Slide>().waitTime = 0.2f * i;
			part.gameObject.AddComponent<MeshRenderer>();
		}
		Play.Built(death);
	}

	[Fact]
	public void Explore()
	{
		System.IO.File.WriteAllText("/tmp/p4/explore.txt", "");
		Play.Start(0, DeathEffect);
		Assert.True(Play.UntilControl());
		Player p = Player.Instance;
		Log("hp " + Hp() + " max " + 0 + " phase " + 0);
		for (int i = 0; i < 3000; i++) {
			float hp = Hp();
			PlayerLoop.Frame();
			if (Hp() != hp) Log(i + " hp " + Hp() + " state " + Scene.state + " ts " + Time.timeScale);
			if (Hp() <= 0) break;
		}
		for (int i = 0; i < 200; i++) { PlayerLoop.Frame(); if (i % 10 == 0) Log(i + " state " + Scene.state + " ts " + Time.timeScale + " tip " + Tip.HasActiveTip + " body " + F<GameObject>(p, "body").active); }
		Log(Program.Show());
		foreach (var e in PlayerLoop.Exceptions) Log(e.ToString());
	}
}
