/*
 * Holds static, nullable ConfigEntry slots for breeding settings, typed bool, int or float. Each
 * stays null until code assigns it a bound entry, so readers must check before using Value.
 */
using BepInEx.Configuration;

namespace CharmaKameleon;

public static class BreedingConfig
{
    public static ConfigEntry<bool>? Enabled;
    public static ConfigEntry<float>? FedDuration;
    public static ConfigEntry<int>? MaxCreatures;
    public static ConfigEntry<float>? TotalCheckRange;
    public static ConfigEntry<float>? PartnerCheckRange;
    public static ConfigEntry<float>? PregnancyChance;
    public static ConfigEntry<int>? RequiredLovePoints;
    public static ConfigEntry<float>? PregnancyDuration;
    public static ConfigEntry<float>? UpdateInterval;
    public static ConfigEntry<bool>? Debug;
}
