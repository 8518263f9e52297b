// Stand-ins for UnityEngine.AndroidJavaObject and AndroidJavaClass, and behind them the device: the game's Java
// activity (UnityPlayer.currentActivity) and its billing/rank SDK, which is not here. The fake activity answers as
// a device without that service: every pay request (sendSDKMessage) is answered a second (real time) later, as a
// user closes the SDK's pay dialog, with "FailCallBack" sent to the object named by setLinker, as the Java side
// would send it (only a test may set TestAnswersPaid to get "SuccessCallBack"); nothing may be bought again
// (isRepeatMessage false); a rank upload (checkRankPos) fails: false now, "CRBack" with "" on the next frame; toasts
// and the other calls only log.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		/// <summary>Tests only: answer pay requests as paid.</summary>
		public static bool TestAnswersPaid;
		static string linker = "";
		readonly string javaClass;

		public AndroidJavaObject(string className, params object[] args) { javaClass = className; }

		public void Call(string methodName, params object[] args) => Answer(methodName, args);
		public T Call<T>(string methodName, params object[] args) => Answer(methodName, args) is T t ? t : default;
		public T Get<T>(string fieldName) => Answer(fieldName, null) is T t ? t : default;
		public T GetStatic<T>(string fieldName) => Answer(fieldName, null) is T t ? t : default;

		object Answer(string name, object[] args)
		{
			string call = javaClass + "." + name + "(" + (args == null ? "" : string.Join(", ", args)) + ")";
			switch (javaClass + "." + name)
			{
				case "com.unity3d.player.UnityPlayer.currentActivity": return new AndroidJavaObject("activity");
				case "activity.setLinker": linker = (string)args[0]; return null;
				case "activity.getMessageLen": return 20;
				case "activity.isRepeatMessage": return false;
				case "activity.prePos": case "activity.curPos": return 0;
				case "activity.showTextTip": Debug.Log("[toast] " + args[0]); return true;
				case "activity.sendSDKMessage":
					Debug.Log("[activity] " + call);
					string answer = TestAnswersPaid ? "SuccessCallBack" : "FailCallBack";
					After(24, () => Reply(answer, ""));
					return null;
				case "activity.checkRankPos":
					Debug.Log("[activity] " + call);
					PlayerLoop.Post(() => Reply("CRBack", ""));
					return false;
				case "activity.showRank": Debug.Log("[activity] " + call); return true;
				default: Debug.Log("[activity] " + call); return null;
			}
		}
		static void After(int frames, System.Action a)
		{
			if (frames > 0) PlayerLoop.Post(() => After(frames - 1, a)); else a();
		}
		static void Reply(string method, string arg)
		{
			GameObject g = GameObject.Find(linker);
			if (g) g.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
