/*
 * Empty settings section that inherits JSON round-tripping, cloning and comparison from
 * VigilSettingsBase.
 */
namespace ZentaDex.Settings.Configuration.OS;

public class VigilOSSettingsRoot : VigilSettingsBase<VigilOSSettingsRoot>
{
}
