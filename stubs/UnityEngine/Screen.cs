// Stand-in for UnityEngine.Screen: a 480x800 portrait screen; the host may set another size.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; set; } = 480;
		public static int height { get; set; } = 800;
		internal static void Reset() { width = 480; height = 800; }
	}
}
