/*
 * Checks the hit path from World.Hit to the catalog: a local attacker's hit is recorded at once, a
 * remote attacker's goes out as one routed package that only its peer stores, and bad packages are
 * dropped. The constructor builds a fresh world for each test, with the local player, a friend on
 * World.Guest and a goblin weak to fire, resistant to blunt and ignoring frost. Responses reads
 * the damage facts as Type:Modifier:part strings.
 */
using MonsterCompendium;
using UnityEngine;
using Modifier = HitData.DamageModifier;

public class DamageTests
{
    private readonly Humanoid monster;
    private readonly Player local;
    private readonly Player friend;

    public DamageTests()
    {
        World.Start();
        local = Player.m_localPlayer;
        friend = World.Spawn<Player>("Player", "", World.Guest, new Vector3(5f, 0f, 0f));
        monster = World.Spawn<Humanoid>("Goblin", "$enemy_goblin", World.Host, new Vector3(100f, 0f, 0f));
        monster.m_damageModifiers = new HitData.DamageModifiers
        {
            m_fire = Modifier.Weak, m_blunt = Modifier.Resistant, m_frost = Modifier.Ignore,
        };
    }

    private static IEnumerable<string> Responses(Character character) => Plugin.Instance.Catalog
        .Find(character).Facts.Where(fact => fact.Kind == FactKind.Damage).Select(fact => fact.Value);

    [Fact]
    public void A_local_hit_records_each_response_once_and_deals_the_resisted_damage()
    {
        World.Hit(monster, local, new HitData.DamageTypes { m_fire = 10f, m_blunt = 10f });
        World.Hit(monster, local, new HitData.DamageTypes { m_fire = 10f, m_blunt = 10f });

        Assert.Equal(new[] { "Blunt:Resistant:body", "Fire:Weak:body" }, Responses(monster));
        // Each hit deals fire 10 × 1.5 = 15 and blunt 10 × 0.5 = 5, so two hits take 40 from 100.
        Assert.Equal(100f - 2 * (15f + 5f), monster.m_health);
    }

    [Fact]
    public void Weak_spots_count_apart_while_ignored_or_empty_types_and_player_targets_record_nothing()
    {
        monster.m_weakSpots = new[] { monster.gameObject.AddComponent<WeakSpot>() };

        // The last argument is weak spot index 0; frost, which the goblin ignores, must leave no
        // fact.
        World.Hit(monster, local, new HitData.DamageTypes { m_fire = 10f, m_frost = 10f }, 0);
        World.Hit(friend, local, new HitData.DamageTypes { m_blunt = 10f });

        Assert.Equal(new[] { "Fire:Weak:weakspot" }, Responses(monster));
        Assert.Single(Plugin.Instance.Catalog.Known);
    }

    [Fact]
    public void A_remote_attackers_hit_goes_in_one_package_to_its_peer()
    {
        World.Hit(monster, friend, new HitData.DamageTypes { m_fire = 10f, m_blunt = 10f });

        // Nothing is stored on the host; the package is read only when the world plays as the
        // guest, with the friend as its player.
        Assert.Empty(Plugin.Instance.Catalog.Known);
        Assert.Single(ZRoutedRpc.instance.m_pending);
        World.Play(World.Guest, friend);
        Assert.Equal(new[] { "Blunt:Resistant:body", "Fire:Weak:body" }, Responses(monster));
    }

    [Fact]
    public void Packages_from_a_non_owner_of_a_bad_size_or_for_another_player_store_nothing()
    {
        // Type indexes: 0 Blunt, 1 Slash, 2 Pierce, 5 Fire.
        Send(3, friend, 0, (byte)Modifier.Weak);
        // Three bytes leave a pair unfinished, so this package has a bad size.
        Send(World.Host, friend, 1, (byte)Modifier.Weak, 0);
        Send(World.Host, local, 2, (byte)Modifier.Weak);
        // The unknown index 99 is skipped, while the fire pair after it in the same package is
        // kept.
        Send(World.Host, friend, 99, (byte)Modifier.Weak, 5, (byte)Modifier.Weak);

        World.Play(World.Guest, friend);

        Assert.Equal(new[] { "Fire:Weak:body" }, Responses(monster));
    }

    private void Send(long sender, Player attacker, params byte[] pairs)
    {
        // The sender id is set before the call, so the first case comes from peer 3 instead of
        // World.Host.
        ZNet.m_uid = sender;
        var package = new ZPackage();
        package.Write(attacker.GetZDOID());
        package.Write(monster.GetZDOID());
        package.Write(false);
        foreach (var value in pairs) package.Write(value);
        ZRoutedRpc.instance.InvokeRoutedRPC(World.Guest, Combat.DamageResultRpc, package);
    }

    [Fact]
    public void An_observation_error_is_logged_and_the_hit_still_lands()
    {
        // A null name makes the observation throw; the error goes to Console.Error, and the fire
        // hit still takes 10 × 1.5 = 15.
        monster.gameObject.name = null;
        var error = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        try
        {
            World.Hit(monster, local, new HitData.DamageTypes { m_fire = 10f });
        }
        finally
        {
            Console.SetError(error);
        }

        Assert.Equal(85f, monster.m_health);
        Assert.Contains(nameof(NullReferenceException), log.ToString());
    }
}
