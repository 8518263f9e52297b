// Stand-in for UnityEngine.Behaviour: `enabled`, with OnEnable/OnDisable sent by PlayerLoop.
using System.Reflection;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		internal bool awoken, live, started, pending; // live: OnEnable sent and no OnDisable since
		internal MethodInfo[] messages;

		public bool enabled { get => enabledFlag; set => PlayerLoop.SetEnabled(this, value); }
	}
}
