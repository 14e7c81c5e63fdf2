/*
 * Shrinks a tamed creature that is at most 30 s old, then grows it back to full size over a
 * configured time. Decide runs each frame until it settles. It either records the network time in
 * the creature's ZDO, resumes from a time already stored there, or removes the component from
 * older creatures. Update interpolates the scale from that stored time and removes the component
 * once fully grown.
 */
using System;
using BepInEx.Configuration;
using UnityEngine;

namespace CharmaKameleon;

[DisallowMultipleComponent]
public class NeckBabySizer : MonoBehaviour
{
    public static ConfigEntry<float>? BabyScale;
    public static ConfigEntry<float>? GrowTime;
    public static ConfigEntry<bool>? DebugLog;

    private const string KeyBabyStart = "neck_baby_start";

    private bool _decided;
    private Vector3 _babyScale = Vector3.one;

    private void Awake()
    {
        // The scale is floored at 0.05, so a zero or negative setting cannot collapse the model.
        // It defaults to 0.3 when unconfigured.
        _babyScale = Vector3.one * Mathf.Max(0.05f, BabyScale?.Value ?? 0.3f);
    }

    private void Update()
    {
        if (!_decided) Decide();

        ZNetView? nview = GetComponent<ZNetView>();
        if (nview == null || !nview.IsValid()) return;

        long startTicks = nview.GetZDO().GetLong(KeyBabyStart, 0L);
        // Zero means no birth time has been stored yet, so the scale is left untouched.
        if (startTicks == 0L) return;

        float growTime = Mathf.Max(1f, GrowTime?.Value ?? 1800f);
        TimeSpan age = ZNet.instance.GetTime() - new DateTime(startTicks);
        // With the default 1800 s grow time and 900 s elapsed, t is 0.5. At the 0.3 default, the
        // scale is then 0.65.
        float t = Mathf.Clamp01((float)(age.TotalSeconds / growTime));

        Vector3 target = t <= 0f
            ? _babyScale
            : Vector3.Lerp(_babyScale, Vector3.one, t);

        if (transform.localScale != target) transform.localScale = target;

        if (t >= 1f)
        {
            if (DebugLog != null && DebugLog.Value) UnityEngine.Debug.Log($"[CharmaKameleon] [BabySizer] {gameObject.name}: finished growing to full size.");
            Destroy(this);
        }
    }

    private void Decide()
    {
        Tameable? tameable = GetComponent<Tameable>();
        BaseAI? ai = GetComponent<BaseAI>();
        ZNetView? nview = GetComponent<ZNetView>();
        if (tameable == null || ai == null || nview == null || !nview.IsValid()) return;

        TimeSpan age = ai.GetTimeSinceSpawned();
        bool tamed = tameable.IsTamed();

        if (nview.GetZDO().GetLong(KeyBabyStart, 0L) != 0L)
        {
            _decided = true;
            if (DebugLog != null && DebugLog.Value) UnityEngine.Debug.Log($"[CharmaKameleon] [BabySizer] {gameObject.name}: born earlier (zdo key set), resuming growth from started ticks.");
            return;
        }

        // Only the owner writes the start time. An untamed creature under 30 s is neither decided
        // nor removed, so it is checked again on the next frame.
        if (tamed && age.TotalSeconds <= 30d)
        {
            if (nview.IsOwner()) nview.GetZDO().Set(KeyBabyStart, ZNet.instance.GetTime().Ticks);
            _decided = true;
            if (DebugLog != null && DebugLog.Value) UnityEngine.Debug.Log($"[CharmaKameleon] [BabySizer] {gameObject.name}: newborn detected (age={age.TotalSeconds:F1}s, tamed=true), shrinking to baby size.");
        }
        else if (age.TotalSeconds > 30d)
        {
            if (DebugLog != null && DebugLog.Value) UnityEngine.Debug.Log($"[CharmaKameleon] [BabySizer] {gameObject.name}: adult neck (age={age.TotalSeconds:F1}s, tamed={tamed}), leaving full size.");
            Destroy(this);
        }
    }
}
