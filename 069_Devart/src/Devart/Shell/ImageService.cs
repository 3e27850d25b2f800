/*
 * Lazily builds one shared 16x16 image repository and fills it with image strips listed under the
 * shell's Resources\Images registry key. Each subkey name is a non-negative strip id. Its values
 * give the resource assembly, the resource name and a transparent color, read as three numbers
 * split by comma, dot, semicolon or space, or else as a color name. Registry and parse failures
 * are traced and the bad strip is skipped, so one bad entry does not stop the others from loading.
 */
using System;
using Devart.Shell.Utils;
using System.Drawing;
using Microsoft.Win32;

namespace Devart.Shell {
  internal class ImageService {
    public static IImageRepository ImageRepository {
      get {
        if (imageRepository == null) CreateImageRepository();
        return imageRepository;
      }
    }

    private static ImageRepository imageRepository;

    private static void CreateImageRepository() {
      imageRepository = new ImageRepository(new Size(16, 16));
      // The repository is assigned before DetectImages runs, so the getter still returns it,
      // empty, when the registry key is missing or unreadable.
      DetectImages();
    }

    private static void DetectImages() {
      RegistryKey key = null;
      try {
        key = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.RegistryRoot + "Resources\\Images\\", false);
      } catch (Exception e) {
        Tracer.WriteException(e);
      }
      if (key == null) return;
      string[] stripIds = null;
      try {
        stripIds = key.GetSubKeyNames();
      } catch (Exception e) {
        Tracer.WriteException(e);
      }
      try {
        if (stripIds != null) {
          foreach (string stripIdStr in stripIds) {
            RegistryKey stripKey = null;
            try {
              stripKey = key.OpenSubKey(stripIdStr, false);
            } catch (Exception e) {
              Tracer.WriteException(e);
            }
            if (stripKey != null) {
              try {
                int stripId = -1;
                try {
                  stripId = int.Parse(stripIdStr);
                  // Negative ids go through the same catch as unparsable names: subkeys "-1" and
                  // "abc" are both traced and skipped.
                  if (stripId < 0) throw new ArgumentException("invalid strip id");
                } catch (Exception e) {
                  Tracer.WriteException(e);
                  continue;
                }
                try {
                  string resAssembly = stripKey.GetValue("ResourceAssembly", "") as string;
                  string resName = stripKey.GetValue("ResourceName", "") as string;
                  Color leftBottomPixelColor = Color.Fuchsia;
                  string transparentColorString = stripKey.GetValue("TransparentColor", "Fuchsia") as string;
                  // For example, "255, 0, 255" splits on commas into three parts; Trim removes the
                  // spaces and the parts give magenta. "Fuchsia" yields one part under every
                  // separator, so it falls through to the converter.
                  string[] colorComponents = transparentColorString.Split(',');
                  if (colorComponents.Length != 3) {
                      colorComponents = transparentColorString.Split('.');
                      if (colorComponents.Length != 3) {
                          colorComponents = transparentColorString.Split(';');
                          if (colorComponents.Length != 3) {
                              colorComponents = transparentColorString.Split(' ');
                          }
                      }
                  }
                  if (colorComponents.Length == 3) {
                    leftBottomPixelColor = Color.FromArgb(int.Parse(colorComponents[0].Trim()), int.Parse(colorComponents[1].Trim()), int.Parse(colorComponents[2].Trim()));
                  } else {
                    leftBottomPixelColor = (Color)new ColorDataConverter().ConvertFrom(transparentColorString);
                  }
                  imageRepository.AddImageStrip(resAssembly, resName, stripId, leftBottomPixelColor);
                } catch (Exception e) {
                  Tracer.WriteException(e);
                  continue;
                }
              } finally {
                stripKey.Close();
              }
            }
          }
        }
      } finally {
        key.Close();
      }
    }
  }
}
