// The loader's and the game's part: loads the plug-in as BepInEx does, then joins a world of the
// stand-in game with a network, a HUD and a local player. The tests play through it too.
using System.Reflection;
using BepInEx;
using HarmonyLib;
using TMPro;
using UnityEngine;

public static class World
{
    public const long Host = 1;
    public const long Guest = 2;

    private static readonly Dictionary<string, (string English, string French)> Words = new()
    {
        ["enemy_goblin"] = ("Goblin", "Gobelin"),
        ["enemy_goblin_elite"] = ("Goblin chief", "Chef gobelin"),
        ["enemy_boar"] = ("Boar", "Sanglier"),
        ["enemy_skeleton"] = ("Skeleton archer", "Squelette archer"),
        ["biome_meadows"] = ("Meadows", "Prairies"),
        ["biome_blackforest"] = ("Black Forest", "Forêt noire"),
    };

    /// <summary>
    /// Finds the [BepInPlugin] class in the plug-in's assembly and adds it to a GameObject, then
    /// the game makes its world: network, HUD, and a local player at the centre, as peer Host.
    /// </summary>
    public static void Start(string language = "English")
    {
        Frame.Unload();
        var plugin = Assembly.Load("MonsterCompendium").GetTypes()
            .First(type => type.GetCustomAttribute<BepInPlugin>() != null);
        // As in a new game process, no patch stays from a plug-in loaded before.
        new Harmony(nameof(World)).UnpatchAll(plugin.GetCustomAttribute<BepInPlugin>().GUID);
        new GameObject("BepInEx_Manager").AddComponent(plugin);
        new Localization().SetupLanguage(language, Words.ToDictionary(word => word.Key,
            word => language == "French" ? word.Value.French : word.Value.English));
        ZNet.m_uid = Host;
        new ZDOMan();
        new ZNetScene();
        new ZRoutedRpc();
        new GameObject("Hud").AddComponent<Hud>();
        Player.m_localPlayer = Spawn<Player>("Player", "", Host, new Vector3(0f, 0f, 0f));
        Frame.Run();
    }

    /// <summary>
    /// A character of a prefab, owned by a peer, as the network spawns it.
    /// </summary>
    public static T Spawn<T>(string prefab, string name, long owner, Vector3 position)
        where T : Character
    {
        var instance = new GameObject(prefab + "(Clone)");
        instance.transform.position = position;
        instance.AddComponent<ZSyncAnimation>();
        var character = instance.AddComponent<T>();
        character.m_name = name;
        var template = new GameObject(prefab);
        template.SetActive(false);
        template.AddComponent<T>().m_name = name;
        ZNetScene.instance.m_prefabs.Add(template);
        character.m_zdoid = ZDOMan.instance.CreateNewZDO(owner, ZNetScene.GetPrefabHash(template)).m_uid;
        return character;
    }

    /// <summary>
    /// The owner of the target works out a hit by the attacker.
    /// </summary>
    public static void Hit(Character target, Character attacker, HitData.DamageTypes damage,
        short weakSpot = -1)
    {
        target.RPC_Damage(attacker.GetZDOID().UserID,
            new HitData { m_damage = damage, m_attacker = attacker, m_weakSpot = weakSpot });
    }

    /// <summary>
    /// Runs as another peer with its local player; the host delivers what was sent to it.
    /// </summary>
    public static void Play(long peer, Player local)
    {
        ZNet.m_uid = peer;
        Player.m_localPlayer = local;
        ZRoutedRpc.instance.Deliver();
    }

    /// <summary>
    /// A monster's animation sets a trigger, then its attack goes off.
    /// </summary>
    public static void Attack(Humanoid monster, string trigger)
    {
        monster.GetComponent<ZSyncAnimation>().RPC_SetTrigger(monster.GetZDOID().UserID, trigger);
        monster.OnAttackTrigger();
    }

    public static void PressKey(KeyCode key)
    {
        Input.Press(key);
        Frame.Run();
    }

    /// <summary>
    /// What the screen shows under the named part of the HUD, label by label.
    /// </summary>
    public static List<string> Labels(string part = "root") => Hud.instance.m_rootObject
        .GetComponentsInChildren<RectTransform>().Where(rect => rect.name == part)
        .SelectMany(rect => rect.GetComponentsInChildren<TMP_Text>())
        .Select(label => label.text).Where(text => text.Length > 0).ToList();
}
