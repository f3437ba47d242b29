/*
 * Loads card art into Unity textures and sprites from files or base64 text, and shares identical
 * images between requests. Corkboard keeps a static list of loaded images. GetOrLoadImage reads
 * the bytes and hashes them with SHA256. If a registered image matches on origin, path, kind and
 * hash, it returns that image; otherwise it loads the given Image and registers it. Image holds
 * the source details and, once LoadFromBytes succeeds, its texture, sprite and content hash. An
 * Image loads at most once; later loads only report whether the hash matches.
 */
using System.Security.Cryptography;
using InscryptionAPI.Helpers;

namespace JSONLoader3.Subperipheral.ImageHandling
{
  public class Corkboard
  {
    /// <summary>
    /// Images are only ever added to this list, each one loaded and at most once.
    /// </summary>
    static List<Image> allRegisteredImages = [];
    public static IReadOnlyCollection<Image> allRegisteredImagesPublic => allRegisteredImages.AsReadOnly();

    /// <summary>
    /// Sharing requires an exact ordinal match of plugin origin and file path plus the same hash.
    /// So the same picture coming from two plugins yields two registered images.
    /// </summary>
    public static Image GetRegisteredImage(Image image, string contentHash) => allRegisteredImages.Find(
      x => x.IsLoaded && x.IsBase64 == image.IsBase64 &&
      string.Equals(x.PluginOrigin, image.PluginOrigin, StringComparison.Ordinal) &&
      string.Equals(x.FilePath, image.FilePath, StringComparison.Ordinal) &&
      string.Equals(x.ContentHash, contentHash, StringComparison.Ordinal)
    );

    internal static void RegisterImage(Image image)
    {
      if (image == null || !image.IsLoaded) return;
      // Image does not override Equals, so Contains looks for this same instance, not an equal
      // one.
      if (!allRegisteredImages.Contains(image)) allRegisteredImages.Add(image);
    }

    /// <summary>
    /// When a match exists, the passed image stays unloaded and the registered one is returned, so
    /// callers must use the return value. Thrown errors are logged and return null, and a failed
    /// LoadFromBytes also returns null.
    /// </summary>
    public static Image GetOrLoadImage(Image image, string base64 = null)
    {
      try
      {
        var imageData = image.ReadImageData(base64);
        string contentHash = Image.GenerateContentHash(imageData);

        var registeredImage = GetRegisteredImage(image, contentHash);

        if (registeredImage != null)
        {
          JSONLoader3.FormatLogger("Debug", nameof(Corkboard), "Reusing Registered Image: " + image.ImageName);
          return registeredImage;
        }

        // Will pass the hash to LoadFromBytes and Assign it.
        if (!image.LoadFromBytes(imageData, contentHash)) return null;

        RegisterImage(image);
        JSONLoader3.FormatLogger("Debug", nameof(Corkboard), $"Registered Image: {image.ImageName}. The Corkboard now contains {allRegisteredImages.Count} Registered Images.");
        return image;
      }
      catch (Exception error)
      {
        JSONLoader3.FormatLogger("Error", nameof(Corkboard), $"Failed to Load or Retrieve Image: {image?.ImageName} associated with {image?.PluginOrigin}.");
        JSONLoader3.FormatLogger("Debug", nameof(Corkboard), error.ToString());
        return null;
      }
    }
  }

  public class Image
  {
    public string ImageName { get; }
    public string FilePath { get; }
    public string PluginOrigin { get; }

    private Texture2D texture2D { get; set; }
    private Sprite sprite { get; set; }

    public bool IsLoaded => texture2D != null && sprite != null;
    /// <summary>
    /// A null or empty path marks base64 data, which decides both how bytes are read and how the
    /// sprite is built.
    /// </summary>
    public bool IsBase64 => string.IsNullOrEmpty(FilePath);
    public string ContentHash { get; private set; }


    public Image(string imageName, string filePath, string pluginOrigin)
    {
      ImageName = imageName;
      FilePath = filePath;
      PluginOrigin = pluginOrigin;
    }

    public Texture2D GetTexture() => texture2D;
    public Sprite GetSprite() => sprite;

    // Generates a SHA256 hash for the image data.
    internal static string GenerateContentHash(byte[] data)
    {
      using SHA256 sha256 = SHA256.Create();
      // Produces 64 uppercase hex characters, two per hash byte, once BitConverter's dashes are
      // removed.
      return BitConverter.ToString(sha256.ComputeHash(data)).Replace("-", "");
    }

    /// <summary>
    /// File images read their path and ignore the base64 argument. Base64 images need one of two
    /// prefixes: for example, "base64:" followed by data keeps everything after those 7 characters.
    /// Malformed data makes Convert.FromBase64String throw FormatException.
    /// </summary>
    internal byte[] ReadImageData(string base64 = null)
    {
      if (!IsBase64) return File.ReadAllBytes(FilePath);

      if (string.IsNullOrWhiteSpace(base64))
        throw new ArgumentException("No Valid Base64 Data was provided.");

      string cleanBase64;

      if (base64.StartsWith("data:image/png;base64,"))
        cleanBase64 = base64.Substring("data:image/png;base64,".Length);
      else if (base64.StartsWith("base64:"))
        cleanBase64 = base64.Substring("base64:".Length);
      else
        throw new ArgumentException("No Valid Base64 Prefix was provided.");

      return Convert.FromBase64String(cleanBase64);
    }

    private bool LoadFromSource(string base64 = null)
    {
      if (IsLoaded) return true;

      try
      {
        var imageData = ReadImageData(base64);
        return LoadFromBytes(imageData, GenerateContentHash(imageData));
      }
      catch (Exception error)
      {
        JSONLoader3.FormatLogger("Error", nameof(Image), $"Failed to Load Image: {ImageName} associated with {PluginOrigin}");
        JSONLoader3.FormatLogger("Debug", nameof(Image), error.ToString());
        return false;
      }
    }

    public static Texture2D GetFallbackTexture()
    {
      // The fallback is a fresh 114 by 94 point-filtered texture with no pixels written to it.
      var texture = new Texture2D(114, 94)
      {
        filterMode = FilterMode.Point
      };
      return texture;
    }

    public static Sprite GetFallbackSprite()
    {
      var texture = GetFallbackTexture();
      return Sprite.Create(
        texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)
      );
    }

    public bool LoadFromFile()
    {
      if (IsBase64) return false;
      return LoadFromSource();
    }

    public bool LoadFromBase64(string base64)
    {
      if (!IsBase64) return false;
      return LoadFromSource(base64);
    }

    /// <summary>
    /// Base64 images get their sprite from TextureHelper.ConvertTexture, file images from a
    /// full-size sprite with a centred pivot. The fields are set only after a sprite exists, so a
    /// failure leaves IsLoaded false and destroys the texture the caller passed in.
    /// </summary>
    private bool AssignTexture(Texture2D loadedTexture, bool isBase64 = false)
    {
      if (loadedTexture == null) return false;
      Sprite createdSprite = null;

      try
      {
        createdSprite = isBase64 ?
          TextureHelper.ConvertTexture(loadedTexture) :
          Sprite.Create(loadedTexture, new Rect(0, 0, loadedTexture.width, loadedTexture.height), new Vector2(0.5f, 0.5f));

        if (createdSprite == null) throw new InvalidOperationException("Failed to create the Sprite associated with the Image.");

        createdSprite.name = ImageName;
        texture2D = loadedTexture;
        sprite = createdSprite;
        return true;
      }
      catch (Exception error)
      {
        if (createdSprite != null) UnityEngine.Object.Destroy(createdSprite);
        UnityEngine.Object.Destroy(loadedTexture); // Prevent memory leak.
        JSONLoader3.FormatLogger("Error", nameof(Image), $"Failed to create Sprite for: {ImageName} associated with {PluginOrigin}");
        JSONLoader3.FormatLogger("Debug", nameof(Image), error.ToString());
        return false;
      }
    }

    internal bool LoadFromBytes(byte[] data, string contentHash)
    {
      // An already loaded Image never reloads; it reports true only when the new hash equals the
      // stored one.
      if (IsLoaded) return ContentHash == contentHash;

      Texture2D newTexture = null;

      try
      {
        // The 2 by 2 size is a placeholder, since Texture2D.LoadImage replaces it with the decoded
        // image's size.
        newTexture = new Texture2D(2, 2, TextureFormat.RGBA32, false)
        {
          filterMode = FilterMode.Point
        };
        if (!newTexture.LoadImage(data)) throw new InvalidOperationException("Failed to Load the Image into a Texture.");
      }
      catch (Exception error)
      {
        if (newTexture != null) UnityEngine.Object.Destroy(newTexture);
        JSONLoader3.FormatLogger("Error", nameof(Image), $"Failed to Load Image: {ImageName} associated with {PluginOrigin}");
        JSONLoader3.FormatLogger("Debug", nameof(Image), error.ToString());
        return false;
      }

      if (!AssignTexture(newTexture, IsBase64)) return false; 
      
      // The hash is stored only after the texture and sprite are assigned, so ContentHash stays
      // null whenever a never-loaded Image fails to load.
      ContentHash = contentHash;
      return true;
    }
  }
}
