// The host's part, as BepInEx, Jotunn and Valheim would do it: load the plug-in, build the game's prefabs,
// load them, spawn creatures and run their frames on a game clock.
using CharmaKameleon;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Host
{
    // BepInEx's chainloader: the plug-in on a GameObject, then Unity's Awake message.
    public static GameObject LoadPlugin()
    {
        var manager = new GameObject("BepInEx_Manager");
        manager.AddComponent<Plugin>();
        manager.SendMessage("Awake");
        return manager;
    }

    // The game starts its clock, then ZNetScene's start loads the prefabs (Jotunn's vanilla-prefabs event).
    public static void LoadGame(params GameObject[] prefabs)
    {
        ZNet.instance = new ZNet { m_netTime = 2040 };
        Time.time = 0f;
        var scene = new GameObject("_NetScene").AddComponent<ZNetScene>();
        scene.m_prefabs.AddRange(prefabs);
        scene.gameObject.SendMessage("Awake");
    }

    public static GameObject Wolf()
    {
        var wolf = new GameObject("Wolf");
        wolf.AddComponent<ZNetView>();
        var ai = wolf.AddComponent<MonsterAI>();
        ai.m_consumeItems = new List<ItemDrop> { Item("RawMeat"), Item("DeerMeat"), Item("NeckTail") };
        ai.m_consumeRange = 2f;
        ai.m_consumeSearchRange = 5f;
        ai.m_consumeSearchInterval = 10f;
        var tameable = wolf.AddComponent<Tameable>();
        tameable.m_tamingTime = 1800f;
        tameable.m_fedDuration = 600f;
        tameable.m_commandable = true;
        var procreation = wolf.AddComponent<Procreation>();
        procreation.m_updateInterval = 10f;
        procreation.m_totalCheckRange = 10f;
        procreation.m_maxCreatures = 4;
        procreation.m_partnerCheckRange = 3f;
        procreation.m_pregnancyChance = 0.5f;
        procreation.m_pregnancyDuration = 60f;
        procreation.m_requiredLovePoints = 4;
        return wolf;
    }

    // The neck, with a hide of two distinct pixels and an eye material.
    public static GameObject Neck()
    {
        var neck = new GameObject("Neck");
        neck.AddComponent<ZNetView>();
        neck.AddComponent<MonsterAI>();
        var hide = new Texture2D(2, 1, TextureFormat.RGBA32, false) { name = "neck_d" };
        hide.SetPixels32(new[] { new Color32(90, 120, 60, 255), new Color32(200, 190, 140, 255) });
        neck.AddComponent<Renderer>().materials = new[]
        {
            new Material { name = "neck_hide", mainTexture = hide },
            new Material { name = "neck_eye" },
        };
        return neck;
    }

    private static ItemDrop Item(string name) => new GameObject(name).AddComponent<ItemDrop>();

    public static GameObject Spawn(GameObject prefab, Vector3 position, bool tamed)
    {
        var creature = Object.Instantiate(prefab);
        creature.transform.position = position;
        if (tamed) creature.GetComponent<Tameable>().Tame();
        return creature;
    }

    // Advances the game clock, then runs one frame (Update) on each creature.
    public static void Frame(float seconds, params GameObject[] creatures)
    {
        ZNet.instance.m_netTime += seconds;
        Time.time += seconds;
        foreach (var creature in creatures) creature.SendMessage("Update");
    }
}
