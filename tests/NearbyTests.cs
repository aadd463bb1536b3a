/*
 * Puts the local player at x 1500, with a level-3 chief and a tameable boar 10 away, a troll 30
 * away and another player 5 away, runs one frame, and checks what the catalog holds: level, biome
 * and faction for the chief, taming for the boar, and only those two creatures, sorted by prefab
 * name.
 */
using MonsterCompendium;
using UnityEngine;

public class NearbyTests
{
    [Fact]
    public void Monsters_near_the_player_show_their_level_biome_faction_and_taming()
    {
        World.Start();
        Player.m_localPlayer.transform.position = new Vector3(1500f, 0f, 0f);
        var chief = World.Spawn<Humanoid>("Goblin_Elite", "", World.Host, new Vector3(1510f, 0f, 0f));
        chief.m_level = 3;
        chief.m_faction = Character.Faction.ForestMonsters;
        var boar = World.Spawn<Character>("Boar", "", World.Host, new Vector3(1490f, 0f, 0f));
        boar.gameObject.AddComponent<Tameable>();
        World.Spawn<Character>("Troll", "", World.Host, new Vector3(1530f, 0f, 0f));
        World.Spawn<Player>("Player", "", World.Guest, new Vector3(1505f, 0f, 0f));

        Frame.Run();

        var catalog = Plugin.Instance.Catalog;
        Assert.Equal(new[] { (FactKind.Level, "3"), (FactKind.Biome, "BlackForest"), (FactKind.Faction, "ForestMonsters") },
            catalog.Find(chief).Facts);
        Assert.Contains((FactKind.Taming, "Tameable"), catalog.Find(boar).Facts);
        Assert.Equal(new[] { "Boar", "Goblin_Elite" }, catalog.Known.Select(creature => creature.Prefab));
    }
}
