/*
 * Empty settings section that inherits JSON round-tripping, cloning and comparison from
 * VigilSettingsBase.
 */
namespace ZentaDex.Settings.Configuration.CameraSetup;

public class VigilCameraSetupRoot : VigilSettingsBase<VigilCameraSetupRoot>
{
}
