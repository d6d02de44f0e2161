/// <summary>
/// This class is for all easy saving and loading of the settings.
/// The easy saving and loading will be done through JSON, which is why this class is
/// raw data.
/// </summary>
public class Settings
{
  public bool EasyMode;
  public bool AutoSwap;
  public bool InvertRotation;
  public float MasterVolume;
  public float BackgroundVolume;
  public float SoundEffectsVolume;
  public bool Fullscreen;
  /// <summary>
  /// An index into SettingsLoader.resolutions, not a pixel size. It relies on the order of
  /// Screen.resolutions.
  /// </summary>
  public int Resolution;
  public int FOV;
  public int BackgroundQuality;
  public int AntiAliasing;
  public bool Vsync;
  public int ShadowQuality;
}
