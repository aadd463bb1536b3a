using System.Collections.Generic;

namespace MonsterCompendium;

/// <summary>
/// A monster the player learns about, under its prefab name, with each fact kept once in the order
/// it was first observed.
/// </summary>
internal sealed class Creature
{
    private readonly List<(FactKind Kind, string Value)> facts = new();

    public string Prefab { get; }

    /// <summary>
    /// The game's name for it, a localization key such as "$enemy_greydwarf".
    /// </summary>
    public string GameName { get; }

    public IReadOnlyList<(FactKind Kind, string Value)> Facts => facts;

    public Creature(string prefab, string gameName)
    {
        Prefab = prefab;
        GameName = gameName;
    }

    /// <summary>
    /// The game's name in the selected language, or the prefab's name in words when it has none.
    /// </summary>
    public string Name => string.IsNullOrEmpty(GameName) || Localization.instance == null
        ? CreatureNames.Words(Prefab)
        : Localization.instance.Localize(GameName);

    /// <summary>
    /// False when the fact was already known.
    /// </summary>
    public bool Add(FactKind kind, string value)
    {
        if (facts.Contains((kind, value))) return false;
        facts.Add((kind, value));
        return true;
    }
}
