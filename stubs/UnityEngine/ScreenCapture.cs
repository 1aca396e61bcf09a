// Stands in for UnityEngine's ScreenCapture: nothing is drawn, so a 1x1 placeholder PNG is written under persistentDataPath.
using System;
using System.IO;

namespace UnityEngine
{
	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string filename)
		{
			string path = Path.Combine(Application.persistentDataPath, filename);
			File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
			ConsoleEngine.Print("Screenshot: " + path);
		}
	}
}
