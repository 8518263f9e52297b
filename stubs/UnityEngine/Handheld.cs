// Stand-ins for UnityEngine.Handheld (the device's movie player: nothing to show here, so a movie only logs) and
// WWW (a download; no network or APK here, so it is done at once with an error and holds no bytes).
namespace UnityEngine
{
	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			Debug.Log("[movie] " + path);
			return true;
		}
	}

	public class WWW
	{
		public WWW(string url) { }
		public bool isDone => true;
		public string error => "no network or APK here";
		public byte[] bytes => new byte[0];
		public int size => 0;
	}
}
