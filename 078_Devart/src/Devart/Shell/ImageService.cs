/*
 * Builds one shared repository of 16x16 image strips on first use and fills it from per-strip
 * registry subkeys under the shell's registry root. Each subkey name is the strip id, and its
 * values give the resource assembly, the resource name and the transparent color. A subkey that
 * fails to open or parse is logged through Tracer and skipped, so one bad entry does not stop the
 * rest.
 */
using System;
using System.Drawing;
using Microsoft.Win32;
using Devart.Shell.Utils;

namespace Devart.Shell {
    class ImageService {

		private static ImageRepository imageRepository;

        /// <summary>
        /// The repository is created lazily on the first read, so the registry is scanned once;
        /// later reads return the same instance.
        /// </summary>
        public static IImageRepository ImageRepository {
            get {
                if (imageRepository == null)
                    CreateImageRepository();
                return imageRepository;
            }
        }

        private static void CreateImageRepository() {
            imageRepository = new ImageRepository(new Size(16, 16));
            DetectImages();
        }

		private static void DetectImages() {
			RegistryKey imageKey = null;
			try {
				imageKey = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.RegistryRoot + @"Resources\Images\");
			}
			catch (Exception e) {
				Tracer.WriteException(e);
			}
			if (imageKey == null)
				return;

			string[] list = null;
			try {
				list = imageKey.GetSubKeyNames();
			}
			catch (Exception e) {
				Tracer.WriteException(e);
			}

			try {
				if (list != null) {
					foreach (string keyName in list) {
						RegistryKey key = null;
						try {
							key = imageKey.OpenSubKey(keyName);
						}
						catch (Exception e) {
							Tracer.WriteException(e);
						}
						if (key != null) {
							try {
								// The subkey name must be a non-negative integer: "3" gives strip
								// 3, while "-1" or "icons" is logged and skipped. The finally
								// block below still closes the key when continue runs.
								int stripId = -1;
								try {
									stripId = int.Parse(keyName);
									if (stripId < 0)
										throw new ArgumentException("invalid strip id");
								}
								catch (Exception e) {
									Tracer.WriteException(e);
									continue;
								}
								try {
									string assembly = key.GetValue("ResourceAssembly", "") as string;
									string resourceName = key.GetValue("ResourceName", "") as string;

									Color color = Color.Fuchsia;
									string colorStr = key.GetValue("TransparentColor", "Fuchsia") as string;
									// Three components may be separated by comma, dot, semicolon
									// or space, tried in that order, so "255,0,255" and "255 0
									// 255" both give FromArgb(255,0,255). Anything else, such as
									// the default "Fuchsia", goes to the color converter, and a
									// parse failure skips the strip.
									string[] colorParse = colorStr.Split(',');
									if (colorParse.Length != 3) {
										colorParse = colorStr.Split('.');
										if (colorParse.Length != 3) {
											colorParse = colorStr.Split(';');
											if (colorParse.Length != 3)
												colorParse = colorStr.Split(' ');
										}
									}
									if (colorParse.Length == 3) {
										color = Color.FromArgb(int.Parse(colorParse[0].Trim()), int.Parse(colorParse[1].Trim()), int.Parse(colorParse[2].Trim()));
									}
									else
										color = (Color)new ColorDataConverter().ConvertFrom(colorStr);

									imageRepository.AddImageStrip(assembly, resourceName, stripId, color);
								}
								catch (Exception e) {
									Tracer.WriteException(e);
									continue;
								}
							}
							finally {
								key.Close();
							}
						}
					}
				}
			}
			finally {
				imageKey.Close();
			}
		}
    }
}
