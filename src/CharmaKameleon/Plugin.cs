/*
 * Sets up the mod when it loads. Awake binds every configuration entry into static holders used by
 * the breeding, growth and colour code. It then applies all Harmony patches in the assembly and
 * subscribes MakeNecksTameable to Jotunn's vanilla-prefab event. When that event fires, the
 * handler finds a neck prefab, copies the wolf's diet and taming settings onto it, gives it a
 * Procreation whose offspring is the neck itself, and attaches the growth and colour components.
 * OnDestroy removes the subscription.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using Jotunn.Managers;
using UnityEngine;

namespace CharmaKameleon;

[BepInPlugin(GUID, Name, Version)]
[BepInDependency(Jotunn.Main.ModGuid)]
public class Plugin : BaseUnityPlugin
{
    public const string GUID = "wayfarers.charma_kameleon";
    public const string Name = "CharmaKameleon";
    public const string Version = "1.0.0";

    private void Awake()
    {
        // MakeNecksTameable tries this name as its first candidate. A blank or whitespace value is
        // ignored there.
        NeckConfig.TargetPrefab = Config.Bind(
            "General",
            "TargetPrefab",
            "Neck",
            "Prefab name of the creature to tame. Only change this if necks are not being " +
            "tamed at all.");

        // The entries are bound before patching and before the prefab hook, so the code that reads
        // these static fields later sees bound entries.
        NeckBabySizer.BabyScale = Config.Bind("Appearance", "BabyScale", 0.3f,
            "Spawn scale of newborn (bred) necks. 1.0 = adult size.");
        NeckBabySizer.GrowTime = Config.Bind("Growth", "GrowTime", 1800f,
            "Seconds for a baby neck to grow to full size. 1800 = one Valheim day.");
        NeckBabySizer.DebugLog = Config.Bind("Growth", "DebugLog", false,
            "Log baby-size decisions (newborn detected / finished growing).");

        // Stored in BreedingConfig; Procreate_DebugPatch checks its Debug entry before logging.
        BreedingConfig.Enabled = Config.Bind("Breeding", "Enabled", true,
            "Enable neck breeding.");
        BreedingConfig.FedDuration = Config.Bind("Breeding", "FedDuration", 7200f,
            "Seconds a neck stays 'fed' after eating (breeding is blocked while hungry).");
        BreedingConfig.MaxCreatures = Config.Bind("Breeding", "MaxCreatures", 30,
            "Max necks (tamed+wild, incl. cubs) allowed within TotalCheckRange before breeding stops.");
        BreedingConfig.TotalCheckRange = Config.Bind("Breeding", "TotalCheckRange", 20f,
            "Radius used for the total-neck count.");
        BreedingConfig.PartnerCheckRange = Config.Bind("Breeding", "PartnerCheckRange", 30f,
            "Radius a second tamed neck must be within for a pair.");
        BreedingConfig.PregnancyChance = Config.Bind("Breeding", "PregnancyChance", 0.25f,
            "Chance per tick to gain a love point (0..1).");
        BreedingConfig.RequiredLovePoints = Config.Bind("Breeding", "RequiredLovePoints", 5,
            "Love points needed before the neck gets pregnant.");
        BreedingConfig.PregnancyDuration = Config.Bind("Breeding", "PregnancyDuration", 1800f,
            "Seconds a neck stays pregnant before giving birth. 1800 = one Valheim day.");
        BreedingConfig.UpdateInterval = Config.Bind("Breeding", "UpdateInterval", 2f,
            "Seconds between breeding checks.");
        BreedingConfig.Debug = Config.Bind("Breeding", "DebugLog", false,
            "Log one breeding status line per tamed neck every ~20 seconds.");

        // NeckColorizer reads these on every spawned neck and treats a null entry as disabled or
        // as the default mode.
        NeckColorConfig.Enabled = Config.Bind("Neck Colors", "Enabled", true,
            "Cubs born to tamed necks can inherit a rare colour variant: Ember, Ash & Copper.");
        NeckColorConfig.EmberChance = Config.Bind("Neck Colors", "EmberChance", 0.05f,
            "Chance a newborn cub is Ember (burnt orange), 0..1. 0.05 = 5%.");
        NeckColorConfig.AshChance = Config.Bind("Neck Colors", "AshChance", 0.05f,
            "Chance a newborn cub is Ash (cool grey), 0..1. 0.05 = 5%.");
        NeckColorConfig.CopperChance = Config.Bind("Neck Colors", "CopperChance", 0.05f,
            "Chance a newborn cub is Copper (warm bronze), 0..1. 0.05 = 5%.");
        NeckColorConfig.ForceVariant = Config.Bind("Neck Colors", "ForceVariant", "",
            "Test only: force every newborn cub to Ember, Ash or Copper. Leave empty to roll normally.");
        NeckColorConfig.TintMode = Config.Bind("Neck Colors", "TintMode", "Texture",
            "Texture = recolour the hide texture, the only mode that reproduces the true Ember hues. " +
            "Flat = multiply the material colour, which can only darken toward Ash.");
        NeckColorConfig.TintEyes = Config.Bind("Neck Colors", "TintEyes", false,
            "Also tint eyes, claws and teeth. Off by default so they keep their natural colour.");
        NeckColorConfig.ResetColors = Config.Bind("Neck Colors", "ResetColors", false,
            "Forget every cub's stored colour decision and re-roll from the chances below. " +
            "Turn this on, load the world, then turn it back off.");
        NeckColorConfig.DebugLog = Config.Bind("Neck Colors", "DebugLog", false,
            "Log the roll result and which materials were recoloured.");

        // Patches every Harmony class in this assembly, including Procreate_DebugPatch.
        new HarmonyLib.Harmony(GUID).PatchAll(typeof(Plugin).Assembly);

        // Prefab edits wait for this event because both the Wolf and the neck prefab are looked up
        // in Jotunn's prefab cache.
        PrefabManager.OnVanillaPrefabsAvailable += MakeNecksTameable;
    }

    private void OnDestroy()
    {
        // Unsubscribing stops the event from calling back into a destroyed plugin.
        PrefabManager.OnVanillaPrefabsAvailable -= MakeNecksTameable;
    }

    /// <summary>
    /// Builds the list used in the missing-prefab warning: every cached GameObject prefab whose
    /// name contains fragment, matched case-insensitively, then sorted and comma-joined. Returns
    /// (none found) when nothing matches and turns any exception into a message, so the lookup
    /// cannot abort the caller.
    /// </summary>
    private static string DescribePrefabsMatching(string fragment)
    {
        try
        {
            var prefabs = PrefabManager.Cache.GetPrefabs(typeof(GameObject));
            var matches = new List<string>();
            if (prefabs != null)
            {
                foreach (var entry in prefabs)
                {
                    if (string.IsNullOrEmpty(entry.Key)) continue;
                    if (entry.Key.IndexOf(fragment, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        matches.Add(entry.Key);
                    }
                }
            }
            matches.Sort(StringComparer.OrdinalIgnoreCase);
            return matches.Count > 0 ? string.Join(", ", matches) : "(none found)";
        }
        catch (Exception ex)
        {
            return "(lookup failed: " + ex.Message + ")";
        }
    }

    /// <summary>
    /// Edits the prefab rather than live creatures, so every neck spawned afterwards, bred cubs
    /// included, carries the added components.
    /// </summary>
    private void MakeNecksTameable()
    {
        GameObject? donor = PrefabManager.Cache.GetPrefab<GameObject>("Wolf");
        GameObject? neck = null;
        string? usedPrefab = null;

        // The configured name is tried first, followed by any defaults not already in the list.
        // Example: TargetPrefab Foo gives Foo, Neck, NeckGround, while the default Neck gives
        // Neck, NeckGround. Contains is case-sensitive, so a configured neck keeps Neck as a
        // separate candidate.
        List<string> candidates = new List<string>();
        string? configured = NeckConfig.TargetPrefab != null
            ? NeckConfig.TargetPrefab.Value
            : null;
        if (!string.IsNullOrWhiteSpace(configured))
        {
            candidates.Add(configured.Trim());
        }
        string[] defaults = { "Neck", "NeckGround" };
        foreach (string d in defaults)
        {
            if (!candidates.Contains(d)) candidates.Add(d);
        }

        // The first candidate that exists and has a MonsterAI is used. A prefab without MonsterAI
        // is passed over, because the diet settings are copied onto that AI.
        foreach (string candidate in candidates)
        {
            var pf = PrefabManager.Cache.GetPrefab<GameObject>(candidate);
            if (pf != null && pf.GetComponent<MonsterAI>() != null)
            {
                neck = pf;
                usedPrefab = candidate;
                break;
            }
        }

        if (donor == null)
        {
            Logger.LogWarning("Wolf prefab missing; cannot copy taming or diet settings.");
            return;
        }

        if (neck == null)
        {
            Logger.LogWarning($"No tameable neck prefab found. Tried: {string.Join(", ", candidates)}.");
            Logger.LogWarning($"Vanilla prefabs containing 'neck': {DescribePrefabsMatching("neck")}");
            Logger.LogWarning("Set TargetPrefab in the CharmaKameleon config to the correct prefab name.");
            return;
        }

        Logger.LogInfo($"Patching neck prefab '{usedPrefab}'.");

        var wolfTameable = donor.GetComponent<Tameable>();
        var wolfAI = donor.GetComponent<MonsterAI>();
        var neckAI = neck.GetComponent<MonsterAI>();

        if (wolfTameable == null || wolfAI == null || neckAI == null)
        {
            Logger.LogWarning($"Missing components (wolfTameable={wolfTameable != null} wolfAI={wolfAI != null} neckAI={neckAI != null})");
            return;
        }

        // Diet and food-search settings are copied before the Tameable check, so they are set even
        // when the neck is already tameable. The item list is copied into a new list, so the two
        // prefabs do not share one list object.
        neckAI.m_consumeItems = new List<ItemDrop>(wolfAI.m_consumeItems);
        neckAI.m_consumeRange = wolfAI.m_consumeRange;
        neckAI.m_consumeSearchRange = wolfAI.m_consumeSearchRange;
        neckAI.m_consumeSearchInterval = wolfAI.m_consumeSearchInterval;

        // Returning here also skips adding Procreation, NeckBabySizer and NeckColorizer.
        if (neck.GetComponent<Tameable>() != null)
        {
            Logger.LogInfo("Neck already has a Tameable component; nothing to do.");
            return;
        }

        var neckTameable = neck.AddComponent<Tameable>();
        neckTameable.m_tamingTime = wolfTameable.m_tamingTime;
        neckTameable.m_fedDuration = wolfTameable.m_fedDuration;
        neckTameable.m_commandable = wolfTameable.m_commandable;
        neckTameable.m_tameText = wolfTameable.m_tameText;
        neckTameable.m_nameBeforeText = wolfTameable.m_nameBeforeText;
        neckTameable.m_tamingSpeedMultiplierRange = wolfTameable.m_tamingSpeedMultiplierRange;
        neckTameable.m_tamingBoostMultiplier = wolfTameable.m_tamingBoostMultiplier;
        neckTameable.m_tamedEffect = wolfTameable.m_tamedEffect;
        neckTameable.m_sootheEffect = wolfTameable.m_sootheEffect;
        neckTameable.m_petEffect = wolfTameable.m_petEffect;
        // The starting names are copied into a new list, just as the diet list is.
        neckTameable.m_randomStartingName = new List<string>(wolfTameable.m_randomStartingName);

        var wolfProc = donor.GetComponent<Procreation>();
        var neckProc = neck.GetComponent<Procreation>();

        // Breeding is added only when the wolf has a Procreation to copy and the neck lacks one.
        // Otherwise TargetPrefabName is not assigned here and ApplyOverrides is not called.
        if (wolfProc != null && neckProc == null)
        {
            neckProc = neck.AddComponent<Procreation>();
            neckProc.m_updateInterval = wolfProc.m_updateInterval;
            neckProc.m_totalCheckRange = wolfProc.m_totalCheckRange;
            neckProc.m_maxCreatures = wolfProc.m_maxCreatures;
            neckProc.m_partnerCheckRange = wolfProc.m_partnerCheckRange;
            neckProc.m_pregnancyChance = wolfProc.m_pregnancyChance;
            neckProc.m_pregnancyDuration = wolfProc.m_pregnancyDuration;
            neckProc.m_requiredLovePoints = wolfProc.m_requiredLovePoints;
            // Offspring points at the neck prefab itself, so cubs are necks and get every
            // component added to it.
            neckProc.m_offspring = neck;
            neckProc.m_minOffspringLevel = wolfProc.m_minOffspringLevel;
            neckProc.m_spawnOffset = wolfProc.m_spawnOffset;
            neckProc.m_spawnOffsetMax = wolfProc.m_spawnOffsetMax;
            neckProc.m_spawnRandomDirection = wolfProc.m_spawnRandomDirection;
            neckProc.m_birthEffects = wolfProc.m_birthEffects;
            neckProc.m_loveEffects = wolfProc.m_loveEffects;

            // The prefab name is recorded so Procreate_DebugPatch can pick out necks by name.
            // ApplyOverrides then receives the neck, its new Tameable and its new Procreation
            // after the wolf values are in place.
            Breeding.TargetPrefabName = usedPrefab;
            Breeding.ApplyOverrides(neck, neckTameable, neckProc);
            Logger.LogInfo("Necks can now breed (pairs of fed, tamed necks produce cubs).");
        }

        // The guard keeps a repeated event from adding a second copy. NeckColorizer also carries
        // DisallowMultipleComponent.
        if (neck.GetComponent<NeckBabySizer>() == null)
        {
            neck.AddComponent<NeckBabySizer>();
            Logger.LogInfo($"Baby necks spawn small and grow to full size ({usedPrefab}).");
        }

        if (neck.GetComponent<NeckColorizer>() == null)
        {
            neck.AddComponent<NeckColorizer>();
            Logger.LogInfo("Rare colour variants can appear on cubs (Ember, Ash & Copper).");
        }

        Logger.LogInfo("Necks are now tameable! Feed them raw meat, drop it near them, and wait (like wolves).");
    }
}
