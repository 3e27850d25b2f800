using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Devart.Shell.Utils
{
  /// <summary>
  /// The shell's image service. Images come from bitmap strips in assembly resources
  /// (AddImageStrip); an image id is the strip id times 100 plus the image's position in the
  /// strip, so that id 1006 is the seventh image of strip 10. Images asked for by index are
  /// added to one shared ImageList once and then reused; overlays, skin colours and sizes
  /// are drawn from the strip image on first use. XAML glyphs are the strips' assemblies'
  /// resources named "...&lt;id&gt;.xaml".
  /// </summary>
  public class ImageRepository : IImageRepository, IDisposable
  {
    private const int ImagesPerStrip = 100;

    private readonly Size imageSize;
    private readonly ImageList imageList;
    private readonly Dictionary<int, Image[]> strips = new Dictionary<int, Image[]>();
    private readonly Dictionary<string, int> indexes = new Dictionary<string, int>();
    private readonly Dictionary<string, Image> images = new Dictionary<string, Image>();
    private readonly Dictionary<int, XamlSource> xamlSources = new Dictionary<int, XamlSource>();
    private readonly HashSet<Assembly> scannedAssemblies = new HashSet<Assembly>();
    private readonly object syncRoot = new object();

    public ImageRepository()
      : this(new Size(16, 16))
    {
    }

    public ImageRepository(Size imageSize)
    {
      this.imageSize = imageSize;
      imageList = new ImageList();
      imageList.ColorDepth = ColorDepth.Depth32Bit;
      imageList.ImageSize = imageSize;
    }

    public ImageList ImageList
    {
      get { return imageList; }
    }

    public ImageList Images
    {
      get { return imageList; }
    }

    public Size ImageSize
    {
      get { return imageSize; }
    }

    /// <summary>
    /// Loads the bitmap strip <paramref name="resourceName"/> from the assembly
    /// <paramref name="assemblyName"/> (a display name or a file path) and cuts it into images of
    /// ImageSize; pixels of <paramref name="transparentColor"/> become transparent.
    /// </summary>
    public void AddImageStrip(string assemblyName, string resourceName, int stripId, Color transparentColor)
    {
      if (stripId < 0)
        throw new ArgumentOutOfRangeException("stripId");
      Assembly assembly = LoadAssembly(assemblyName);
      Stream stream = OpenResource(assembly, GetResourceName(resourceName));
      if (stream == null)
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Resource '{0}' not found in '{1}'.", resourceName, assembly.FullName), "resourceName");
      using (stream)
      using (Bitmap strip = new Bitmap(stream))
        AddImageStrip(strip, stripId, transparentColor);
      ScanXamlResources(assembly);
    }

    /// <summary>
    /// Cuts <paramref name="strip"/> into images of ImageSize and registers them under
    /// <paramref name="stripId"/>, replacing a strip of that id.
    /// </summary>
    public void AddImageStrip(Image strip, int stripId, Color transparentColor)
    {
      if (strip == null)
        throw new ArgumentNullException("strip");
      int count = Math.Min(ImagesPerStrip, Math.Max(1, strip.Width / imageSize.Width));
      Image[] stripImages = new Image[count];
      using (Bitmap source = new Bitmap(strip))
      {
        for (int i = 0; i < count; i++)
        {
          Bitmap image = new Bitmap(imageSize.Width, imageSize.Height, PixelFormat.Format32bppArgb);
          for (int x = 0; x < imageSize.Width; x++)
            for (int y = 0; y < imageSize.Height; y++)
            {
              int sx = i * imageSize.Width + x;
              if (sx >= source.Width || y >= source.Height)
                continue;
              Color pixel = source.GetPixel(sx, y);
              if (pixel.ToArgb() != transparentColor.ToArgb())
                image.SetPixel(x, y, pixel);
            }
          stripImages[i] = image;
        }
      }
      lock (syncRoot)
      {
        strips[stripId] = stripImages;
        ClearCaches(stripId);
      }
    }

    public int GetImageIndex(int imageId)
    {
      return GetIndex(Key(imageId, -1, null, Size.Empty), () => GetImage(imageId));
    }

    public int GetImageIndex(int imageId, int overlayId)
    {
      return GetIndex(Key(imageId, overlayId, null, Size.Empty), () => GetImage(imageId, overlayId));
    }

    public int GetImageIndex(int imageId, SkinColors color)
    {
      return GetIndex(Key(imageId, -1, color, Size.Empty), () => GetImage(imageId, color));
    }

    public int GetImageIndex(int imageId, int overlayId, SkinColors color)
    {
      return GetIndex(Key(imageId, overlayId, color, Size.Empty), () => GetImage(imageId, overlayId, color));
    }

    public Image GetImage(int imageId)
    {
      if (imageId < 0)
        return null;
      lock (syncRoot)
      {
        Image[] stripImages;
        if (!strips.TryGetValue(imageId / ImagesPerStrip, out stripImages))
          return null;
        int position = imageId % ImagesPerStrip;
        return position < stripImages.Length ? stripImages[position] : null;
      }
    }

    public Image GetImage(int imageId, int overlayId)
    {
      return GetCached(Key(imageId, overlayId, null, Size.Empty), () => Compose(GetImage(imageId), GetImage(overlayId)));
    }

    public Image GetImage(int imageId, SkinColors color)
    {
      return GetCached(Key(imageId, -1, color, Size.Empty), () => Colorize(GetImage(imageId), color));
    }

    public Image GetImage(int imageId, int overlayId, SkinColors color)
    {
      return GetCached(Key(imageId, overlayId, color, Size.Empty), () => Colorize(GetImage(imageId, overlayId), color));
    }

    public Image GetImage(int imageId, int width, int height)
    {
      return GetCached(Key(imageId, -1, null, new Size(width, height)), () => Scale(GetImage(imageId), width, height));
    }

    public Image GetImage(int imageId, int width, int height, SkinColors color)
    {
      return GetCached(Key(imageId, -1, color, new Size(width, height)), () => Colorize(GetImage(imageId, width, height), color));
    }

    /// <summary>The XAML glyph <paramref name="imageId"/> in the current skin's default colour.</summary>
    public string GetXaml(int imageId)
    {
      return GetXaml(imageId, true);
    }

    /// <summary>
    /// The XAML glyph <paramref name="imageId"/>; <paramref name="themed"/> paints it in the
    /// current skin's default colour, otherwise it is returned as stored. Null when there is none.
    /// </summary>
    public string GetXaml(int imageId, bool themed)
    {
      string xaml = ReadXaml(imageId);
      if (xaml == null || !themed)
        return xaml;
      Color? color = GetSkinColor(SkinColors.Default);
      return color.HasValue ? Recolor(xaml, color.Value) : xaml;
    }

    /// <summary>The XAML glyph <paramref name="imageId"/> with its brushes in <paramref name="color"/>.</summary>
    public string GetXaml(int imageId, SkinColors color)
    {
      string xaml = ReadXaml(imageId);
      if (xaml == null)
        return null;
      Color? value = GetSkinColor(color);
      return value.HasValue ? Recolor(xaml, value.Value) : xaml;
    }

    /// <summary>The name of the resource that holds <paramref name="name"/>; derived repositories pick themed variants.</summary>
    protected virtual string GetResourceName(string name)
    {
      return name;
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (!disposing)
        return;
      lock (syncRoot)
      {
        imageList.Dispose();
        foreach (Image image in images.Values)
          if (image != null)
            image.Dispose();
        images.Clear();
        indexes.Clear();
        foreach (Image[] stripImages in strips.Values)
          foreach (Image image in stripImages)
            image.Dispose();
        strips.Clear();
      }
    }

    private static string Key(int imageId, int overlayId, SkinColors? color, Size size)
    {
      return string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}|{3}x{4}", imageId, overlayId, color.HasValue ? color.Value.ToString() : string.Empty, size.Width, size.Height);
    }

    private int GetIndex(string key, Func<Image> create)
    {
      lock (syncRoot)
      {
        int index;
        if (indexes.TryGetValue(key, out index))
          return index;
        Image image = create();
        if (image == null)
          return -1;
        imageList.Images.Add(key, image);
        index = imageList.Images.Count - 1;
        indexes[key] = index;
        return index;
      }
    }

    private Image GetCached(string key, Func<Image> create)
    {
      lock (syncRoot)
      {
        Image image;
        if (images.TryGetValue(key, out image))
          return image;
        image = create();
        if (image != null)
          images[key] = image;
        return image;
      }
    }

    private void ClearCaches(int stripId)
    {
      // Composite images of the replaced strip are drawn again on next use; indexes already
      // handed out stay valid and keep their old pictures.
      List<string> stale = new List<string>();
      foreach (string key in images.Keys)
      {
        string[] parts = key.Split('|');
        if (int.Parse(parts[0], CultureInfo.InvariantCulture) / ImagesPerStrip == stripId || int.Parse(parts[1], CultureInfo.InvariantCulture) / ImagesPerStrip == stripId)
          stale.Add(key);
      }
      foreach (string key in stale)
        images.Remove(key);
    }

    private static Image Compose(Image image, Image overlay)
    {
      if (image == null)
        return null;
      Bitmap result = new Bitmap(image);
      if (overlay != null)
        using (Graphics graphics = Graphics.FromImage(result))
          graphics.DrawImage(overlay, new Rectangle(0, 0, result.Width, result.Height));
      return result;
    }

    private static Image Scale(Image image, int width, int height)
    {
      if (image == null || width <= 0 || height <= 0)
        return null;
      Bitmap result = new Bitmap(width, height, PixelFormat.Format32bppArgb);
      using (Graphics graphics = Graphics.FromImage(result))
      {
        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
        graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
        graphics.DrawImage(image, new Rectangle(0, 0, width, height));
      }
      return result;
    }

    /// <summary>Tints the image with the skin colour (multiply blend); unchanged when no visual style service answers.</summary>
    private static Image Colorize(Image image, SkinColors color)
    {
      if (image == null)
        return null;
      Color? tint = GetSkinColor(color);
      Bitmap result = new Bitmap(image);
      if (!tint.HasValue)
        return result;
      for (int x = 0; x < result.Width; x++)
        for (int y = 0; y < result.Height; y++)
        {
          Color pixel = result.GetPixel(x, y);
          if (pixel.A == 0)
            continue;
          result.SetPixel(x, y, Color.FromArgb(pixel.A, pixel.R * tint.Value.R / 255, pixel.G * tint.Value.G / 255, pixel.B * tint.Value.B / 255));
        }
      return result;
    }

    private static Color? GetSkinColor(SkinColors color)
    {
      IVisualStyleService visualStyle = ServiceManager.TryGetService<IVisualStyleService>();
      if (visualStyle == null)
        return null;
      Color value = visualStyle.GetColor(color);
      return value.IsEmpty ? (Color?)null : value;
    }

    private static string Recolor(string xaml, Color color)
    {
      string value = string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
      return Regex.Replace(xaml, "((?:Fill|Stroke|Color)=\")#[0-9A-Fa-f]{6,8}(\")", "${1}" + value + "${2}");
    }

    private string ReadXaml(int imageId)
    {
      XamlSource source;
      lock (syncRoot)
      {
        if (!xamlSources.TryGetValue(imageId, out source))
          return null;
      }
      using (Stream stream = source.Assembly.GetManifestResourceStream(source.ResourceName))
      {
        if (stream == null)
          return null;
        using (StreamReader reader = new StreamReader(stream))
          return reader.ReadToEnd();
      }
    }

    private void ScanXamlResources(Assembly assembly)
    {
      lock (syncRoot)
      {
        if (!scannedAssemblies.Add(assembly))
          return;
        foreach (string name in assembly.GetManifestResourceNames())
        {
          Match match = Regex.Match(name, @"(\d+)\.xaml$", RegexOptions.IgnoreCase);
          int id;
          if (match.Success && int.TryParse(match.Groups[1].Value, NumberStyles.None, CultureInfo.InvariantCulture, out id) && !xamlSources.ContainsKey(id))
            xamlSources[id] = new XamlSource(assembly, name);
        }
      }
    }

    private static Assembly LoadAssembly(string assemblyName)
    {
      if (string.IsNullOrEmpty(assemblyName))
        return Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
      foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
        if (string.Equals(loaded.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase) || string.Equals(loaded.FullName, assemblyName, StringComparison.OrdinalIgnoreCase))
          return loaded;
      if (File.Exists(assemblyName))
        return Assembly.LoadFrom(assemblyName);
      return Assembly.Load(assemblyName);
    }

    private static Stream OpenResource(Assembly assembly, string resourceName)
    {
      Stream stream = assembly.GetManifestResourceStream(resourceName);
      if (stream != null)
        return stream;
      // Resource names carry the default namespace and folders ("Product.Images.Strip.bmp"); a
      // registered bare file name matches the resource that ends with it.
      string normalized = resourceName.Replace('\\', '.').Replace('/', '.');
      foreach (string name in assembly.GetManifestResourceNames())
        if (name.EndsWith("." + normalized, StringComparison.OrdinalIgnoreCase) || string.Equals(name, normalized, StringComparison.OrdinalIgnoreCase))
          return assembly.GetManifestResourceStream(name);
      return null;
    }

    private sealed class XamlSource
    {
      public XamlSource(Assembly assembly, string resourceName)
      {
        Assembly = assembly;
        ResourceName = resourceName;
      }

      public Assembly Assembly { get; private set; }

      public string ResourceName { get; private set; }
    }
  }
}
