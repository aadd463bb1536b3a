using System;
using System.Collections.Generic;
using BepInEx;
using HarmonyLib;
using UnityEngine;

namespace MonsterCompendium;

[BepInPlugin(Guid, "Monster Compendium", "1.0.0")]
public sealed class Plugin : BaseUnityPlugin
{
    private const string Guid = "example.monstercompendium";

    /// <summary>
    /// Opens and closes the book while there is a local player.
    /// </summary>
    internal const KeyCode BookKey = KeyCode.F7;

    /// <summary>
    /// How near the local player a monster must be for its level, biome, faction and taming to be
    /// seen.
    /// </summary>
    internal const float SightRange = 20f;

    /// <summary>
    /// The last animation trigger each monster set, used once when its attack goes off.
    /// </summary>
    private readonly Dictionary<Humanoid, string> triggers = new();
    private ZRoutedRpc routing;
    private Book book;
    private Creature chosen;

    internal static Plugin Instance { get; private set; }
    internal Catalog Catalog { get; } = new();

    private void Awake()
    {
        Instance = this;
        new Harmony(Guid).PatchAll(typeof(Plugin).Assembly);
    }

    private void Update()
    {
        // The game makes its routed RPC anew for each world joined, after the plug-in has loaded.
        if (ZRoutedRpc.instance != null && ZRoutedRpc.instance != routing)
        {
            routing = ZRoutedRpc.instance;
            routing.Register<ZPackage>(Combat.DamageResultRpc, Combat.ReceiveDamage);
        }

        var player = Player.m_localPlayer;
        if (!player) return;
        foreach (var character in Character.GetAllCharacters())
        {
            if (Vector3.Distance(character.transform.position, player.transform.position) <= SightRange)
                ObserveNearby(character);
        }

        if (!Input.GetKeyDown(BookKey)) return;
        if (book == null)
        {
            book = new Book(Catalog, chosen);
            return;
        }
        chosen = book.Chosen;
        book.Close();
        book = null;
    }

    private void ObserveNearby(Character character)
    {
        var creature = Catalog.Find(character);
        if (creature == null) return;
        Observe(creature, FactKind.Level, character.GetLevel().ToString());
        Observe(creature, FactKind.Biome, Heightmap.FindBiome(character.transform.position).ToString());
        Observe(creature, FactKind.Faction, character.GetFaction().ToString());
        if (character.GetComponent<Tameable>()) Observe(creature, FactKind.Taming, nameof(Tameable));
    }

    internal void Observe(Creature creature, FactKind kind, string value)
    {
        if (creature.Add(kind, value)) book?.Refresh(creature);
    }

    internal void LogObservationError(Exception exception) => Logger.LogError(exception);

    internal void QueueAttack(Humanoid monster, string trigger) => triggers[monster] = trigger;

    /// <summary>
    /// Records the queued trigger with the damage types of the monster's current attack, as
    /// "trigger:types" with the types as a number, or as the trigger alone when they are unknown.
    /// </summary>
    internal void ReleaseAttack(Humanoid monster)
    {
        if (!triggers.Remove(monster, out var trigger)) return;
        var creature = Catalog.Find(monster);
        if (creature == null) return;
        var damage = AttackDamage.Resolve(monster.m_currentAttack, monster.GetCurrentWeapon(),
            monster.GetInventory().GetAllItems());
        Observe(creature, FactKind.Attack, damage.HasValue ? $"{trigger}:{(int)damage.Value}" : trigger);
    }
}
