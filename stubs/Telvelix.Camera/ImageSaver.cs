// Stand-in for Telvelix.Camera.ImageSaver, the native photo-album plug-in: writes the PNG as
// <album dir>/<album name>/photo-N.png, where <album dir> is the setting HAIRSALON_ALBUM_DIR (environment variable),
// else "album" under the working directory. LastSavedPath holds the last file written.
using System;
using System.IO;

namespace Telvelix.Camera
{
	public static class ImageSaver
	{
		public static string LastSavedPath;

		public static void SavePngToAlbum(byte[] png, string albumName)
		{
			string root = Environment.GetEnvironmentVariable("HAIRSALON_ALBUM_DIR");
			if (string.IsNullOrEmpty(root))
			{
				root = Path.Combine(Directory.GetCurrentDirectory(), "album");
			}
			string dir = Path.Combine(root, albumName);
			Directory.CreateDirectory(dir);

			string path;
			int n = 0;
			do
			{
				path = Path.Combine(dir, "photo-" + (++n) + ".png");
			} while (File.Exists(path));

			File.WriteAllBytes(path, png);
			LastSavedPath = path;
		}
	}
}
