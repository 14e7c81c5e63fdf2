/*
 * Copies the configured breeding values onto a creature's taming and procreation components. It
 * does this only when the breeding config exists and is enabled.
 */
using UnityEngine;

namespace CharmaKameleon;

public static class Breeding
{
    public static string? TargetPrefabName;

    public static void ApplyOverrides(GameObject neck, Tameable tameable, Procreation procreation)
    {
        // If the Enabled entry was never assigned, this returns early and the components keep
        // their existing values.
        if (BreedingConfig.Enabled == null || !BreedingConfig.Enabled.Value) return;

        tameable.m_fedDuration = BreedingConfig.FedDuration.Value;

        procreation.m_updateInterval = BreedingConfig.UpdateInterval.Value;
        procreation.m_totalCheckRange = BreedingConfig.TotalCheckRange.Value;
        procreation.m_maxCreatures = BreedingConfig.MaxCreatures.Value;
        procreation.m_partnerCheckRange = BreedingConfig.PartnerCheckRange.Value;
        procreation.m_pregnancyChance = BreedingConfig.PregnancyChance.Value;
        procreation.m_pregnancyDuration = BreedingConfig.PregnancyDuration.Value;
        procreation.m_requiredLovePoints = BreedingConfig.RequiredLovePoints.Value;
    }
}
