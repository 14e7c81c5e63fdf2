/*
 * Harmony postfix that logs a throttled breeding status line after Procreation.Procreate. It
 * reports only when breeding debug logging is on, the creature's prefab name matches the one
 * Plugin recorded, and the creature is tamed. It then prints owner, hunger, alert state, love
 * points, pregnancy state and two nearby counts.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace CharmaKameleon;

[HarmonyPatch(typeof(Procreation), nameof(Procreation.Procreate))]
internal static class Procreate_DebugPatch
{
    private const float ThrottleSeconds = 20f;
    /// <summary>
    /// Last log time per Procreation instance id, kept for the whole session. A creature logs again
    /// only once 20 s of Time.time have passed since its previous line.
    /// </summary>
    private static readonly Dictionary<int, float> LastLog = new Dictionary<int, float>();

    private static void Postfix(Procreation __instance)
    {
        if (BreedingConfig.Debug == null || !BreedingConfig.Debug.Value) return;

        ZNetView nview = __instance.GetComponent<ZNetView>();
        if (nview == null || !nview.IsValid()) return;

        GameObject? prefab = ZNetScene.instance != null ? ZNetScene.instance.GetPrefab(nview.GetZDO().GetPrefab()) : null;
        string? prefabName = prefab != null ? prefab.name : null;
        if (string.IsNullOrEmpty(Breeding.TargetPrefabName) || prefabName != Breeding.TargetPrefabName) return;

        Tameable tameable = __instance.GetComponent<Tameable>();
        if (tameable == null || !tameable.IsTamed()) return;

        float now = Time.time;
        if (LastLog.TryGetValue(__instance.GetInstanceID(), out float last) && now - last < ThrottleSeconds) return;
        LastLog[__instance.GetInstanceID()] = now;

        BaseAI ai = __instance.GetComponent<BaseAI>();
        Vector3 pos = __instance.transform.position;

        // The pregnancy start is stored as DateTime ticks, and 0 means not pregnant. due becomes
        // true once elapsed network time exceeds m_pregnancyDuration.
        long pregnantTicks = nview.GetZDO().GetLong(ZDOVars.s_pregnant, 0L);
        bool pregnant = pregnantTicks != 0;
        bool due = pregnant && (ZNet.instance.GetTime() - new DateTime(pregnantTicks)).TotalSeconds > __instance.m_pregnancyDuration;

        // Two counts of the same prefab, one within the total radius and one within the partner
        // radius; the total is shown against m_maxCreatures.
        int totalCount = prefab != null ? SpawnSystem.GetNrOfInstances(prefab, pos, __instance.m_totalCheckRange, false, false) : -1;
        int pairCount = prefab != null ? SpawnSystem.GetNrOfInstances(prefab, pos, __instance.m_partnerCheckRange, false, true) : -1;

        UnityEngine.Debug.Log($"[CharmaKameleon] [Breeding] {prefabName}: owner={nview.IsOwner()} tamed={tameable.IsTamed()} hungry={tameable.IsHungry()} alert={ai != null && ai.IsAlerted()} love={__instance.GetLovePoints()}/{__instance.m_requiredLovePoints} pregnant={pregnant} due={due} pair={pairCount} total={totalCount}/{__instance.m_maxCreatures} (tcr={__instance.m_totalCheckRange} pcr={__instance.m_partnerCheckRange})");
    }
}
