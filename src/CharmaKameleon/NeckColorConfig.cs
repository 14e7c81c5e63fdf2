/*
 * Holds static, nullable ConfigEntry slots for neck color settings, typed bool, float or string;
 * each is null until assigned a bound entry.
 */
using BepInEx.Configuration;

namespace CharmaKameleon;

public static class NeckColorConfig
{
    public static ConfigEntry<bool>? Enabled;
    public static ConfigEntry<float>? EmberChance;
    public static ConfigEntry<float>? AshChance;
    public static ConfigEntry<float>? CopperChance;
    public static ConfigEntry<string>? ForceVariant;
    public static ConfigEntry<string>? TintMode;
    public static ConfigEntry<bool>? TintEyes;
    public static ConfigEntry<bool>? ResetColors;
    public static ConfigEntry<bool>? DebugLog;
}
