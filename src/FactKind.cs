namespace MonsterCompendium;

/// <summary>
/// What a fact tells of a creature, in the order the book shows its sections.
/// </summary>
internal enum FactKind
{
    Level,
    Biome,
    Faction,
    Taming,
    Attack,
    Damage,
}
