/*
 * Holds one nullable string setting slot, null until assigned.
 */
using BepInEx.Configuration;

namespace CharmaKameleon;

public static class NeckConfig
{
    public static ConfigEntry<string>? TargetPrefab;
}
