/*
 * Checks which damage types AttackDamage.Resolve finds from the weapon, the carried ammo and the
 * parts an attack spawns, and that a released attack reaches the catalog and the book only once.
 * Resolve gives null where the tests expect no answer, as for an unknown part or unclear ammo, and
 * the empty set where nothing deals damage.
 */
using MonsterCompendium;
using UnityEngine;

public class AttackTests
{
    /// <summary>
    /// Its ammo type is empty, so Resolve takes its pierce without any ammo; the bow with ammo
    /// "arrow" further down gives null when none is carried.
    /// </summary>
    private static readonly ItemDrop.ItemData Bow = Item(ItemDrop.ItemData.ItemType.Bow, pierce: 10f);

    private static ItemDrop.ItemData Item(ItemDrop.ItemData.ItemType type, float blunt = 0f,
        float pierce = 0f, float fire = 0f, string ammo = "")
    {
        var item = new ItemDrop.ItemData();
        item.m_shared.m_itemType = type;
        item.m_shared.m_ammoType = ammo;
        item.m_shared.m_damages = new HitData.DamageTypes { m_blunt = blunt, m_pierce = pierce, m_fire = fire };
        return item;
    }

    private static GameObject Prefab<T>(Action<T> setup = null) where T : Component
    {
        var prefab = new GameObject(typeof(T).Name);
        var component = prefab.AddComponent<T>();
        setup?.Invoke(component);
        return prefab;
    }

    /// <summary>
    /// The prefab fills both the projectile and the trigger spawn, so Resolve finds it whichever
    /// one the attack type leads to.
    /// </summary>
    private static HitData.DamageType? Resolve(Attack.AttackType type, GameObject prefab,
        ItemDrop.ItemData weapon, params ItemDrop.ItemData[] equipment) => AttackDamage.Resolve(
        new Attack { m_attackType = type, m_attackProjectile = prefab, m_spawnOnTrigger = prefab },
        weapon, equipment.ToList());

    private class UnknownProjectile : MonoBehaviour, IProjectile
    {
    }

    [Fact]
    public void A_released_attack_is_recorded_once_with_its_damage_types()
    {
        World.Start();
        var monster = World.Spawn<Humanoid>("Goblin", "$enemy_goblin", World.Host, new Vector3(100f, 0f, 0f));
        monster.m_currentAttack = new Attack { m_attackType = Attack.AttackType.Horizontal };
        monster.m_rightItem = Item(ItemDrop.ItemData.ItemType.OneHandedWeapon, blunt: 10f);

        World.Attack(monster, "attack_slash");
        // A second release of the same attack, then a trigger with the bow and no animation, must
        // add nothing, so the page keeps only the blunt slash from the first release.
        World.Attack(monster, "attack_slash");
        monster.m_rightItem = Bow;
        monster.OnAttackTrigger();

        Assert.Single(Plugin.Instance.Catalog.Find(monster).Facts);
        World.PressKey(Plugin.BookKey);
        Assert.Contains("Attack slash (Blunt)", World.Labels("Page"));
    }

    [Fact]
    public void Projectile_attacks_take_their_projectiles_or_their_ammos_damage()
    {
        var arrow = Prefab<Projectile>();
        var fire = Item(ItemDrop.ItemData.ItemType.Ammo, fire: 5f, ammo: "arrow");
        var blunt = Item(ItemDrop.ItemData.ItemType.Ammo, blunt: 5f, ammo: "arrow");
        var bow = Item(ItemDrop.ItemData.ItemType.Bow, pierce: 10f, ammo: "arrow");
        var projectile = Attack.AttackType.Projectile;

        Assert.Equal(HitData.DamageType.Pierce, Resolve(projectile, arrow, Bow));
        // The bow's pierce plus the ammo's fire; two items of the same ammo still agree, while
        // ammos with other damage, or no ammo, give null.
        Assert.Equal(HitData.DamageType.Pierce | HitData.DamageType.Fire, Resolve(projectile, arrow, bow, fire, fire));
        Assert.Null(Resolve(projectile, arrow, bow, fire, blunt));
        Assert.Null(Resolve(projectile, arrow, bow));
        Assert.Null(Resolve(projectile, Prefab<UnknownProjectile>(), Bow));
        // A prefab with no damaging part gives the empty set, not null.
        Assert.Equal(default(HitData.DamageType), Resolve(projectile, new GameObject("rock"), Bow));
    }

    [Fact]
    public void Spawned_parts_add_their_damage_without_looping_and_an_attack_of_type_none_takes_only_its_effects()
    {
        var looping = Prefab<Projectile>(projectile =>
        {
            projectile.m_spawnCount = 1;
            projectile.m_spawnOnHitChance = 1f;
        });
        // Set after Prefab returns because the prefab must exist before it can spawn itself;
        // Resolve has to finish and add nothing for the loop.
        looping.GetComponent<Projectile>().m_spawnOnHit = looping;
        var cloud = Prefab<Aoe>(aoe =>
        {
            aoe.m_damage.m_fire = 5f;
            aoe.m_damagePerLevel.m_poison = 1f;
        });
        var effects = new Attack
        {
            m_attackType = Attack.AttackType.None,
            m_triggerEffect = new EffectList { m_effectPrefabs = new[] { new EffectList.EffectData { m_prefab = cloud } } },
        };

        Assert.Equal(HitData.DamageType.Pierce, Resolve(Attack.AttackType.Projectile, looping, Bow));
        // The cloud's fire counts, and so does its per-level poison though its base poison is
        // zero; a horizontal attack adds the weapon's pierce.
        Assert.Equal(HitData.DamageType.Pierce | HitData.DamageType.Fire | HitData.DamageType.Poison,
            Resolve(Attack.AttackType.Horizontal, cloud, Bow));
        // Type None leaves the weapon out: only the trigger effect's cloud counts, giving Fire and
        // Poison.
        Assert.Equal(HitData.DamageType.Fire | HitData.DamageType.Poison,
            AttackDamage.Resolve(effects, Bow, new List<ItemDrop.ItemData>()));
    }
}
