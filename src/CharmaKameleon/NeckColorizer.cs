/*
 * Recolours a tamed neck cub once. Update retries TryColorize every frame until it finishes, and
 * then the component removes itself. The decision is saved in the creature's ZDO under
 * neck_variant, so each cub is rolled once and later loads reapply the same colour. The roll is a
 * hash of the ZDO id, so the same object always rolls the same value. ApplyColor applies a chosen
 * variant either as a flat material colour or as a recoloured copy of each main texture, which
 * RemapTexture builds and caches per source texture and colour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CharmaKameleon;

[DisallowMultipleComponent]
public class NeckColorizer : MonoBehaviour
{
    /// <summary>
    /// One colour variant. Its position in Variants plus one is the code saved in the ZDO, so
    /// reordering the array changes what saved values mean.
    /// </summary>
    private struct Variant
    {
        public string Name;
        /// <summary>
        /// The config entry is read through a delegate when the roll happens. If the entry is null,
        /// RollVariant skips this band.
        /// </summary>
        public Func<BepInEx.Configuration.ConfigEntry<float>?> Chance;
        public Color Target;
    }

    private const string KeyBabyStart = "neck_baby_start";
    private const string KeyVariant = "neck_variant";
    /// <summary>
    /// Saved code for a cub that rolled no variant. 0 means undecided and 1 to 3 index Variants, so
    /// any value above this is treated as out of range.
    /// </summary>
    private const int NaturalCode = 4;
    private static readonly Variant[] Variants = new[]
    {
        new Variant { Name = "Ember",  Chance = () => NeckColorConfig.EmberChance,  Target = new Color(0.78f, 0.32f, 0.10f) },
        new Variant { Name = "Ash",    Chance = () => NeckColorConfig.AshChance,    Target = new Color(0.40f, 0.38f, 0.42f) },
        new Variant { Name = "Copper", Chance = () => NeckColorConfig.CopperChance, Target = new Color(0.72f, 0.42f, 0.20f) },
    };

    /// <summary>
    /// Lower-case fragments that IsNonFur matches against material names when TintEyes is off.
    /// </summary>
    private static readonly string[] NonFurHints = { "eye", "pupil", "claw", "tooth", "teeth", "nail", "horn", "tongue" };
    /// <summary>
    /// Shared by every instance and keyed by source texture plus target colour, so cubs with the
    /// same hide and variant reuse one generated texture. Nothing here removes entries.
    /// </summary>
    private static readonly Dictionary<long, Texture2D> TintCache = new Dictionary<long, Texture2D>();

    /// <summary>
    /// Finish sets this so Update stops calling TryColorize before the deferred Destroy takes
    /// effect.
    /// </summary>
    private bool _handled;
    /// <summary>
    /// Both wait loops in TryColorize share this counter (one waits for taming, one for a birth
    /// timestamp). Because the check uses a post-increment, the component gives up on the 121st
    /// counted attempt.
    /// </summary>
    private int _waitedFrames;
    private const int MaxWaitFrames = 120;

    private void Update()
    {
        if (_handled) return;
        TryColorize();
    }

    private void TryColorize()
    {
        // When colours are disabled, the component ends at once and leaves the creature untouched.
        if (NeckColorConfig.Enabled == null || !NeckColorConfig.Enabled.Value) { Finish(); return; }

        ZNetView? nview = GetComponent<ZNetView>();
        Tameable? tameable = GetComponent<Tameable>();
        BaseAI? ai = GetComponent<BaseAI>();
        // Missing components or an invalid net view return without counting against the wait, so
        // these cases are retried every frame with no limit.
        if (nview == null || tameable == null || ai == null || !nview.IsValid()) return;

        if (!tameable.IsTamed())
        {
            if (_waitedFrames++ >= MaxWaitFrames) Finish();
            return;
        }

        ZDO zdo = nview.GetZDO();

        // Birth timestamp in DateTime ticks. 0 means none was written, and once the wait runs out
        // the neck is left as natural.
        long startTicks = zdo.GetLong(KeyBabyStart, 0L);
        if (startTicks == 0L)
        {
            if (_waitedFrames++ >= MaxWaitFrames)
            {
                Log("no neck_baby_start on this neck; treating it as natural (never born as a cub).");
                Finish();
            }
            return;
        }

        // Falls back to 1800 seconds when the sizer's entry isn't bound, and is clamped to at
        // least 1 second. Example: with GrowTime 1800, a cub whose timestamp is 900 s old is still
        // a cub; at 1800 s it is not.
        double growTime = NeckBabySizer.GrowTime?.Value ?? 1800f;
        if (growTime < 1d) growTime = 1d;
        TimeSpan elapsed = ZNet.instance.GetTime() - new DateTime(startTicks);
        bool stillACub = elapsed.TotalSeconds < growTime;

        bool reset = NeckColorConfig.ResetColors != null && NeckColorConfig.ResetColors.Value;
        int stored = 0;
        // With ResetColors on, the saved decision is ignored and stored stays 0. A still-growing
        // cub is then rolled again, and the new result overwrites the old code.
        if (!reset)
        {
            stored = zdo.GetInt(KeyVariant, 0);
            if (stored < 0 || stored > NaturalCode)
            {
                Log($"stored variant {stored} is out of range; discarding and re-rolling.");
                stored = 0;
            }
        }

        Variant? chosen = null;

        // Codes 1 to 3 reuse the saved variant and code 4 keeps the natural look. A decided neck
        // is never rolled again, whatever its age.
        if (stored == NaturalCode)
        {
            chosen = null;
        }
        else if (stored > 0)
        {
            chosen = Variants[stored - 1];
        }
        else
        {
            // An undecided neck that has already grown is left natural and nothing is written, so
            // only cubs get a roll.
            if (!stillACub) { Finish(); return; }

            int pick = RollVariant();
            if (pick >= 0)
            {
                chosen = Variants[pick];
                // Saved as index plus one so that 0 keeps meaning undecided. A natural result is
                // saved as NaturalCode, so it is not re-rolled either.
                zdo.Set(KeyVariant, pick + 1);
            }
            else
            {
                zdo.Set(KeyVariant, NaturalCode);
            }
        }

        // ForceVariant runs after the normal decision and overrides even a saved one, writing its
        // code back. A null entry or null value behaves like an empty name.
        string forcedName = (NeckColorConfig.ForceVariant != null ? (NeckColorConfig.ForceVariant.Value ?? string.Empty) : string.Empty).Trim();
        if (forcedName.Length > 0)
        {
            bool found = false;
            for (int i = 0; i < Variants.Length; i++)
            {
                if (string.Equals(Variants[i].Name, forcedName, StringComparison.OrdinalIgnoreCase))
                {
                    chosen = Variants[i];
                    zdo.Set(KeyVariant, i + 1);
                    found = true;
                    break;
                }
            }
            if (!found) Log($"ForceVariant '{forcedName}' is not one of Ember/Ash/Copper; rolling normally.");
        }

        // Natural necks go straight to Finish without touching any renderer.
        if (chosen.HasValue) ApplyColor(chosen.Value);

        Finish();
    }

    private void Finish()
    {
        _handled = true;
        Destroy(this);
    }

    /// <summary>
    /// Derives a value in [0, 1) from the ZDO id alone and returns -1 when there is no ZDO. Each
    /// 64-bit part of the id is folded in 32 bits at a time through Mix.
    /// </summary>
    private double Roll()
    {
        ZNetView? nview = GetComponent<ZNetView>();
        ZDO? zdo = nview != null ? nview.GetZDO() : null;
        if (zdo == null) return -1;

        ZDOID uid = zdo.m_uid;
        ulong userId = (ulong)uid.UserID;
        ulong id = uid.ID;

        uint h = 0x9E3779B9u;
        h = Mix(h ^ (uint)userId);
        h = Mix(h ^ (uint)(userId >> 32));
        h = Mix(h ^ (uint)id);
        h = Mix(h ^ (uint)(id >> 32));

        // Keeps the low 24 bits and divides by 2^24. For example, 0x800000 gives 0.5 and 0xFFFFFF
        // gives just under 1.
        return (h & 0xFFFFFFu) / (double)0x1000000u;
    }

    /// <summary>
    /// Alternates xor-shifts with multiplications by odd constants. Each step is a bijection on
    /// uint, so distinct inputs to one call give distinct outputs.
    /// </summary>
    private static uint Mix(uint x)
    {
        x ^= x >> 16;
        x *= 0x7feb352du;
        x ^= x >> 15;
        x *= 0x846ca68bu;
        x ^= x >> 16;
        return x;
    }

    /// <summary>
    /// Walks the variants as consecutive probability bands. With 0.05 each, Ember covers [0, 0.05),
    /// Ash [0.05, 0.10) and Copper [0.10, 0.15). A roll of 0.07 returns 1 (Ash), while 0.2 returns
    /// -1 (natural). Negative chances count as 0, and once the running total passes 1 no roll can
    /// fall through to natural.
    /// </summary>
    private int RollVariant()
    {
        double roll = Roll();
        if (roll < 0) return -1;

        double cumulative = 0d;
        for (int i = 0; i < Variants.Length; i++)
        {
            BepInEx.Configuration.ConfigEntry<float>? entry = Variants[i].Chance();
            if (entry == null) continue;
            cumulative += Math.Max(0d, entry.Value);
            if (roll < cumulative)
            {
                Log($"roll={roll:F6} cumulative={cumulative:F4} -> {Variants[i].Name}");
                return i;
            }
        }

        Log($"roll={roll:F6} above all bands ({cumulative:F4}) -> natural colour");
        return -1;
    }

    private void ApplyColor(Variant variant)
    {
        // Passing true includes inactive children, so hidden parts are recoloured as well.
        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
        // A missing TintEyes entry counts as on, and a missing entry or null TintMode value counts
        // as Texture.
        bool tintEyes = NeckColorConfig.TintEyes == null || NeckColorConfig.TintEyes.Value;
        string mode = NeckColorConfig.TintMode != null ? (NeckColorConfig.TintMode.Value ?? "Texture") : "Texture";

        int remapped = 0, tinted = 0, skipped = 0, failed = 0;

        for (int r = 0; r < renderers.Length; r++)
        {
            Renderer renderer = renderers[r];
            // Renderer.materials returns per-renderer material instances, so these edits don't
            // reach the shared prefab materials. The array is assigned back only when something
            // changed.
            Material[] mats = renderer.materials;
            bool changed = false;

            for (int i = 0; i < mats.Length; i++)
            {
                Material mat = mats[i];
                if (mat == null) continue;

                if (!tintEyes && IsNonFur(mat))
                {
                    skipped++;
                    continue;
                }

                // Only the word Flat, in any letter case, selects flat tinting; any other TintMode
                // value goes through texture remapping.
                if (string.Equals(mode, "Flat", StringComparison.OrdinalIgnoreCase))
                {
                    mat.color = variant.Target;
                    tinted++;
                    changed = true;
                    continue;
                }

                if (RemapTexture(mat, variant.Target))
                {
                    remapped++;
                    changed = true;
                }
                else
                {
                    failed++;
                    Log($"could not remap texture on material '{mat.name}'; falling back to a flat tint, which can only darken toward Ash.");
                    mat.color = variant.Target;
                    tinted++;
                    changed = true;
                }
            }

            if (changed) renderer.materials = mats;
        }

        Log($"{variant.Name} cub born! remapped={remapped} flat={tinted} skipped={skipped} failed={failed} renderers={renderers.Length}");
    }

    /// <summary>
    /// A case-insensitive substring test, so a material named Neck_Eyes_mat counts as non-fur. A
    /// null or empty name never does.
    /// </summary>
    private static bool IsNonFur(Material material)
    {
        string name = material.name;
        if (string.IsNullOrEmpty(name)) return false;
        name = name.ToLowerInvariant();
        for (int i = 0; i < NonFurHints.Length; i++)
        {
            if (name.Contains(NonFurHints[i])) return true;
        }
        return false;
    }

    /// <summary>
    /// Returns false when there is no usable main texture or the remap throws; ApplyColor then
    /// falls back to a flat tint.
    /// </summary>
    private static bool RemapTexture(Material material, Color target)
    {
        Texture? source = material.mainTexture;
        if (source == null || source.width <= 0 || source.height <= 0) return false;

        // The active render target is saved so it can be restored on the normal path and again in
        // finally.
        RenderTexture? previous = RenderTexture.active;
        RenderTexture? rt = null;
        Texture2D? readback = null;
        // Packs the texture's instance id above 24 bits of colour, one byte per channel. Example:
        // Ash (0.40, 0.38, 0.42) rounds to 102, 97 and 107 in the low three bytes.
        long key = ((long)(uint)source.GetInstanceID() << 24)
                 | ((long)(uint)Mathf.RoundToInt(target.r * 255f) << 16)
                 | ((long)(uint)Mathf.RoundToInt(target.g * 255f) << 8)
                 | (uint)Mathf.RoundToInt(target.b * 255f);

        // A cache hit reuses the stored texture. A white material colour keeps the baked tint from
        // being multiplied again. A cached texture that has been destroyed compares equal to null,
        // so it is rebuilt.
        if (TintCache.TryGetValue(key, out Texture2D? cached) && cached != null)
        {
            material.mainTexture = cached;
            material.color = Color.white;
            return true;
        }

        try
        {
            // The source is blitted into a temporary ARGB32 target, because ReadPixels copies from
            // whatever render target is active.
            rt = RenderTexture.GetTemporary(source.width, source.height, 0, RenderTextureFormat.ARGB32);
            Graphics.Blit(source, rt);

            RenderTexture.active = rt;
            readback = new Texture2D(source.width, source.height, TextureFormat.RGBA32, false);
            readback.ReadPixels(new Rect(0, 0, source.width, source.height), 0, 0);
            readback.Apply(false);
            RenderTexture.active = previous;

            Color32[] pixels = readback.GetPixels32();
            float tr = target.r, tg = target.g, tb = target.b;
            for (int i = 0; i < pixels.Length; i++)
            {
                Color32 p = pixels[i];
                // Rec. 601 luma weights give each pixel a brightness, which is mapped into 0.45 to
                // 1.0 so dark areas still carry colour. Example with Ember (0.78, 0.32, 0.10): a
                // white pixel becomes (198, 81, 25) and a black one (89, 36, 11), because the byte
                // cast truncates. Alpha is kept.
                float lum = (0.299f * p.r + 0.587f * p.g + 0.114f * p.b) / 255f;
                float shade = 0.45f + 0.55f * lum;
                pixels[i] = new Color32(
                    (byte)Math.Min(255f, tr * 255f * shade),
                    (byte)Math.Min(255f, tg * 255f * shade),
                    (byte)Math.Min(255f, tb * 255f * shade),
                    p.a);
            }

            Texture2D result = new Texture2D(source.width, source.height, TextureFormat.RGBA32, false);
            result.SetPixels32(pixels);
            result.Apply(true);
            result.name = source.name + "_aldemex_tint";

            // The cache keeps ownership of the result, so finally destroys only the readback copy.
            TintCache[key] = result;
            material.mainTexture = result;
            material.color = Color.white;
            return true;
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogWarning($"[CharmaKameleon] [Colors] texture remap failed on '{material.name}': {ex.Message}");
            return false;
        }
        finally
        {
            // Runs after both success and failure, restoring the previous render target and
            // freeing the temporary target and the readback texture.
            RenderTexture.active = previous;
            if (rt != null) RenderTexture.ReleaseTemporary(rt);
            if (readback != null) UnityEngine.Object.DestroyImmediate(readback);
        }
    }

    private static void Log(string message)
    {
        if (NeckColorConfig.DebugLog != null && NeckColorConfig.DebugLog.Value)
        {
            UnityEngine.Debug.Log($"[CharmaKameleon] [Colors] {message}");
        }
    }
}
