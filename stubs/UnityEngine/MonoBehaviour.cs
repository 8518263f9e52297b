// Stand-in for UnityEngine.MonoBehaviour: coroutines and print. The game uses no Invoke, so CancelInvoke does nothing.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine);
		public void CancelInvoke() { }
		public void CancelInvoke(string methodName) { }
		public static void print(object message) => Debug.Log(message);
	}
}
