using System.Collections.Generic;
using System.Linq;

namespace MonsterCompendium;

/// <summary>
/// The monsters the player learns about, keyed by prefab name.
/// </summary>
internal sealed class Catalog
{
    private readonly Dictionary<string, Creature> creatures = new();

    /// <summary>
    /// The creatures with at least one fact, by name.
    /// </summary>
    public IEnumerable<Creature> Known =>
        creatures.Values.Where(creature => creature.Facts.Count > 0).OrderBy(creature => creature.Name);

    /// <summary>
    /// Null for a player or a missing character. The entry is made on first use.
    /// </summary>
    public Creature Find(Character character)
    {
        if (!character || character.IsPlayer()) return null;
        // A spawned instance carries its prefab's name with a clone suffix.
        var prefab = character.gameObject.name.Replace("(Clone)", "");
        if (!creatures.TryGetValue(prefab, out var creature))
            creatures[prefab] = creature = new Creature(prefab, character.m_name);
        return creature;
    }

    /// <summary>
    /// Goes through the game's prefab of a network object. Null when there is none, or when it is
    /// no character.
    /// </summary>
    public Creature Find(ZDO zdo)
    {
        var prefab = ZNetScene.instance?.GetPrefab(zdo.GetPrefab());
        return prefab ? Find(prefab.GetComponent<Character>()) : null;
    }
}
