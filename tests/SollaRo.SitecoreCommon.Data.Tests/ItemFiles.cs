using System;
using System.IO;
using System.Linq;

namespace SollaRo.SitecoreCommon.Data.Tests
{
  // Writes small serialized items in the .item layout (CRLF line ends, content-length counted in chars).
  internal static class ItemFiles
  {
    public const string TemplateId = "{AB86861A-6030-46C5-B394-E8F99E8B87DB}";
    public const string SectionId = "{E269FBB5-3750-427A-9149-7AA950B49301}";
    public const string FieldId = "{455A3E98-A627-4B40-8035-E683A0331AC7}";
    public const string BaseTemplateField = "{12C33F3F-86C5-43A5-AEB4-5598CEC45116}";
    public const string UpdatedField = "{D9CF14B1-FA16-4BA6-9288-E8A174D4D522}";

    public static string Item(Guid id, string path, Guid parent, string templateKey, string template, params string[] blocks)
    {
      var name = path.Substring(path.LastIndexOf('/') + 1);
      return "----item----\r\nversion: 1\r\nid: " + id.ToString("B").ToUpper() + "\r\ndatabase: master\r\npath: " + path +
        "\r\nparent: " + parent.ToString("B").ToUpper() + "\r\nname: " + name + "\r\nmaster: {00000000-0000-0000-0000-000000000000}\r\ntemplate: " + template +
        "\r\ntemplatekey: " + templateKey + "\r\n\r\n" + string.Concat(blocks);
    }

    public static string Field(string id, string name, string value)
    {
      return "----field----\r\nfield: " + id + "\r\nname: " + name + "\r\nkey: " + name.ToLower() + "\r\ncontent-length: " + value.Length + "\r\n\r\n" + value + "\r\n";
    }

    public static string Version(string language, int version, params string[] fields)
    {
      return "----version----\r\nlanguage: " + language + "\r\nversion: " + version + "\r\nrevision: 5c8d0b9e-0d1d-4b1b-9f3c-0a5d7e6b1c2d\r\n\r\n" + string.Concat(fields);
    }

    public static string Write(string folder, string relativePath, string content)
    {
      var path = Path.Combine(new[] { folder }.Concat(relativePath.Split('/')).ToArray());
      Directory.CreateDirectory(Path.GetDirectoryName(path));
      File.WriteAllText(path, content);
      return path;
    }

    public static string NewFolder()
    {
      var folder = Path.Combine(Path.GetTempPath(), "scdata-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      return folder;
    }
  }
}
