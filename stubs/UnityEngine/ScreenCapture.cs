// Stands in for UnityEngine's ScreenCapture: nothing is drawn, so a 1x1 placeholder PNG is written under persistentDataPath.
using System.IO;

namespace UnityEngine
{
	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string filename)
		{
			string path = Path.Combine(Application.persistentDataPath, filename);
			File.WriteAllBytes(path, new Texture2D(1, 1).EncodeToPNG());
			ConsoleEngine.Print("Screenshot: " + path);
		}
	}
}
