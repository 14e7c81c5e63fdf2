// Stand-in for Valheim's game classes (assembly_valheim, global namespace): the game clock, the net scene, views
// and ZDOs of this one host, and the creature components that CharmaKameleon reads and copies. No AI, no breeding.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ZNet
{
    public static ZNet instance;
    public double m_netTime;  // game seconds, advanced by the host
    public long m_uid = 1;    // this host's peer id

    public DateTime GetTime() => new DateTime((long)(m_netTime * TimeSpan.TicksPerSecond));
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new List<GameObject>();
    internal readonly List<ZNetView> m_instances = new List<ZNetView>();

    private void Awake()
    {
        instance = this;
        Jotunn.Managers.PrefabManager.VanillaPrefabsAvailable();
    }

    public GameObject GetPrefab(int hash) => m_prefabs.Find(p => p.name.GetHashCode() == hash);
}

public struct ZDOID
{
    public ZDOID(long userID, uint id)
    {
        UserID = userID;
        ID = id;
    }

    public long UserID { get; }
    public uint ID { get; }
}

public class ZDO
{
    public ZDOID m_uid;
    private readonly int m_prefab;
    private readonly Dictionary<int, long> m_values = new Dictionary<int, long>();

    public ZDO(ZDOID uid, int prefab)
    {
        m_uid = uid;
        m_prefab = prefab;
    }

    public int GetPrefab() => m_prefab;
    public long GetLong(int hash, long defaultValue = 0L) => m_values.TryGetValue(hash, out long value) ? value : defaultValue;
    public long GetLong(string name, long defaultValue = 0L) => GetLong(name.GetHashCode(), defaultValue);
    public int GetInt(string name, int defaultValue = 0) => (int)GetLong(name, defaultValue);
    public void Set(string name, long value) => m_values[name.GetHashCode()] = value;
}

public static class ZDOVars
{
    public static readonly int s_pregnant = "pregnant".GetHashCode();
}

public class ZNetView : MonoBehaviour
{
    private static uint s_nextID;
    private ZDO m_zdo;

    private void Awake()
    {
        m_zdo = new ZDO(new ZDOID(ZNet.instance.m_uid, ++s_nextID), gameObject.name.Replace("(Clone)", "").GetHashCode());
        ZNetScene.instance.m_instances.Add(this);
    }

    public bool IsValid() => m_zdo != null;
    public ZDO GetZDO() => m_zdo;
    public bool IsOwner() => IsValid();  // this host made, and owns, every object here
}

public class BaseAI : MonoBehaviour
{
    protected bool m_alerted;  // the game's AI sets it on seeing an enemy; there are none here
    private DateTime m_spawnTime;

    protected void Awake() => m_spawnTime = ZNet.instance.GetTime();

    public TimeSpan GetTimeSinceSpawned() => ZNet.instance.GetTime() - m_spawnTime;
    public bool IsAlerted() => m_alerted;
}

public class MonsterAI : BaseAI
{
    public List<ItemDrop> m_consumeItems = new List<ItemDrop>();
    public float m_consumeRange;
    public float m_consumeSearchRange;
    public float m_consumeSearchInterval;
}

public class ItemDrop : MonoBehaviour { }

public class EffectList { }

public class Tameable : MonoBehaviour
{
    public float m_tamingTime;
    public float m_fedDuration;
    public bool m_commandable;
    public string m_tameText = "";
    public bool m_nameBeforeText;
    public float m_tamingSpeedMultiplierRange;
    public float m_tamingBoostMultiplier;
    public EffectList m_tamedEffect = new EffectList();
    public EffectList m_sootheEffect = new EffectList();
    public EffectList m_petEffect = new EffectList();
    public List<string> m_randomStartingName = new List<string>();
    private bool m_tamed;
    private DateTime m_lastFed;

    // Taming ends with the creature eating: it is then tamed and fed.
    public void Tame()
    {
        m_tamed = true;
        m_lastFed = ZNet.instance.GetTime();
    }

    public bool IsTamed() => m_tamed;
    public bool IsHungry() => (ZNet.instance.GetTime() - m_lastFed).TotalSeconds > m_fedDuration;
}

public class Procreation : MonoBehaviour
{
    public float m_updateInterval;
    public float m_totalCheckRange;
    public int m_maxCreatures;
    public float m_partnerCheckRange;
    public float m_pregnancyChance;
    public float m_pregnancyDuration;
    public int m_requiredLovePoints;
    public GameObject m_offspring;
    public int m_minOffspringLevel;
    public float m_spawnOffset;
    public float m_spawnOffsetMax;
    public bool m_spawnRandomDirection;
    public EffectList m_birthEffects = new EffectList();
    public EffectList m_loveEffects = new EffectList();

    public int GetLovePoints() => GetComponent<ZNetView>().GetZDO().GetInt("lovePoints");

    // The game's breeding tick, which its timer calls every m_updateInterval; here it only stays patchable.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Procreate() { }
}

public class SpawnSystem : MonoBehaviour
{
    // The live instances of the prefab within range of center; the two filters are not modelled here.
    public static int GetNrOfInstances(GameObject prefab, Vector3 center, float maxRange, bool eventCreaturesOnly = false, bool procreationOnly = false)
    {
        int hash = prefab.name.GetHashCode();
        return ZNetScene.instance.m_instances.Count(v => v.GetZDO().GetPrefab() == hash && Vector3.Distance(v.transform.position, center) < maxRange);
    }
}
