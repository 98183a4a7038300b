/*
 * Holds a version string with its info and download URLs.
 */
namespace QuanoRex.Util {

  public class VersionInfoData {
    public string Version;
    public string InfoUrl;
    public string DownloadUrl;
  }
}
