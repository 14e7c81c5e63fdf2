// Stand-in for Jotunn (Jotunn, Jotunn.Managers): its GUID, the vanilla-prefabs event and the prefab cache,
// over the game's prefabs that ZNetScene holds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jotunn
{
    public class Main
    {
        public const string ModGuid = "com.jotunn.jotunn";
    }
}

namespace Jotunn.Managers
{
    public class PrefabManager
    {
        public static event Action OnVanillaPrefabsAvailable;

        // Jotunn hooks ZNetScene's start; the game's stand-in calls this there.
        internal static void VanillaPrefabsAvailable() => OnVanillaPrefabsAvailable?.Invoke();

        public static class Cache
        {
            public static T GetPrefab<T>(string name) where T : UnityEngine.Object =>
                ZNetScene.instance.m_prefabs.Find(p => p.name == name) as T;

            public static Dictionary<string, UnityEngine.Object> GetPrefabs(Type type) =>
                ZNetScene.instance.m_prefabs.Where(type.IsInstanceOfType).ToDictionary(p => p.name, p => (UnityEngine.Object)p);
        }
    }
}
