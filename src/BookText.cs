/*
 * Turns stored compendium facts into display text, in French when that is the selected game
 * language and in English otherwise. Fixed enum-like values go through switch tables, and anything
 * unrecognised falls back to CreatureNames.Words.
 */
using System;
using System.Linq;

namespace MonsterCompendium;

internal static class BookText
{
    public static string Label(string english, string french)
    {
        // Only the exact language name "French" selects French. A null localization instance gives
        // English.
        return Localization.instance?.GetSelectedLanguage() == "French" ? french : english;
    }

    public static string Title => Label("Monster compendium", "Bestiaire");

    /// <summary>
    /// Any kind not listed here, including damage responses, gets the damage heading.
    /// </summary>
    public static string Section(FactKind kind) => kind switch
    {
        FactKind.Level => Label("Levels seen", "Niveaux observés"),
        FactKind.Biome => Label("Biomes", "Biomes"),
        FactKind.Faction => Label("Factions", "Factions"),
        FactKind.Taming => Label("Taming", "Apprivoisement"),
        FactKind.Attack => Label("Attacks seen", "Attaques observées"),
        _ => Label("Damage responses", "Réactions aux dégâts"),
    };

    public static string Value(FactKind kind, string value)
    {
        return kind switch
        {
            FactKind.Level => int.TryParse(value, out var level)
                ? (level - 1) switch
                {
                    0 => Label("No stars", "Sans étoile"),
                    1 => Label("1 star", "1 étoile"),
                    var stars => $"{stars}{Label(" stars", " étoiles")}",
                }
                : value,
            FactKind.Biome => Enum.TryParse(value, out Heightmap.Biome biome)
                ? Localization.instance.Localize(BiomeSector.GetBiomeName(biome))
                : CreatureNames.Words(value),
            FactKind.Faction => Faction(value),
            FactKind.Taming => Label("Tameable", "Apprivoisable"),
            _ => CreatureNames.Words(value),
        };
    }

    public static string Attack(string animation, HitData.DamageType? damage)
    {
        var name = CreatureNames.Words(animation);
        if (!damage.HasValue) return $"{name} ({Label("damage type unknown", "type de dégâts inconnu")})";
        // A null damage shows "unknown" and zero shows "no direct damage". Otherwise the types are
        // listed in AttackDamage order, for example "(Blunt, Fire)".
        var types = damage.Value == 0
            ? Label("no direct damage", "sans dégâts directs")
            : string.Join(", ", AttackDamage.Components(damage.Value)
                .Select(type => DamageType(type.ToString())));
        return $"{name} ({types})";
    }

    public static (string Type, string Modifier) DamageResponse(string value)
    {
        // Expects "type:modifier:flag". For example, "Fire:Weak:weakspot" gives ("Fire", "weak
        // (weak spot)") in English. Any other shape returns the raw value with an empty modifier.
        var parts = value.Split(':');
        if (parts.Length != 3) return (value, "");
        var modifier = parts[2] == "weakspot" ? Label(" (weak spot)", " (point faible)") : "";
        return (DamageType(parts[0]), DamageModifier(parts[1]) + modifier);
    }

    private static string Faction(string value) => value switch
    {
        "Players" => Label("Players", "Joueurs"),
        "AnimalsVeg" => Label("Wild animals", "Animaux sauvages"),
        "ForestMonsters" => Label("Forest monsters", "Monstres de la forêt"),
        "Undead" => Label("Undead", "Morts-vivants"),
        "Demon" => Label("Demons", "Démons"),
        "MountainMonsters" => Label("Mountain monsters", "Monstres de la montagne"),
        "SeaMonsters" => Label("Sea monsters", "Monstres marins"),
        "PlainsMonsters" => Label("Plains monsters", "Monstres des plaines"),
        "Boss" => Label("Bosses", "Boss"),
        "MistlandsMonsters" => Label("Mistlands monsters", "Monstres des Terres embrumées"),
        "PlayerSpawned" => Label("Player summons", "Invocations des joueurs"),
        "DeepNorth" => Label("Deep North", "Grand Nord"),
        _ => CreatureNames.Words(value),
    };

    private static string DamageType(string value) => value switch
    {
        "Blunt" => Label("Blunt", "Contondant"),
        "Slash" => Label("Slash", "Tranchant"),
        "Pierce" => Label("Pierce", "Perforant"),
        "Chop" => Label("Chop", "Coupe de bois"),
        "Pickaxe" => Label("Pickaxe", "Pioche"),
        "Fire" => Label("Fire", "Feu"),
        "Frost" => Label("Frost", "Gel"),
        "Lightning" => Label("Lightning", "Foudre"),
        "Poison" => Label("Poison", "Poison"),
        "Spirit" => Label("Spirit", "Esprit"),
        "Damage" => Label("Untyped", "Non typé"),
        "NonPlayer" => Label("Non-player", "Hors joueurs"),
        _ => CreatureNames.Words(value),
    };

    private static string DamageModifier(string value) => value switch
    {
        "Normal" => Label("normal", "normal"),
        "Resistant" => Label("resistant", "résistant"),
        "VeryResistant" => Label("very resistant", "très résistant"),
        "SlightlyResistant" => Label("slightly resistant", "légèrement résistant"),
        "Weak" => Label("weak", "vulnérable"),
        "VeryWeak" => Label("very weak", "très vulnérable"),
        "SlightlyWeak" => Label("slightly weak", "légèrement vulnérable"),
        "Immune" => Label("immune", "immunisé"),
        _ => CreatureNames.Words(value),
    };
}
