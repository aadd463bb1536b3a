/*
 * Works out which damage types an attack can deal by following the weapon's own damage, any ammo,
 * and every projectile, area effect, spawn ability and effect prefab the attack can spawn. Partial
 * results are OR-ed together. If any part cannot be determined, the whole result is null, and null
 * means "unknown". Zero means "known to deal no direct damage". A visited set shared through one
 * Resolve call stops recursion into a prefab that is already on the current spawn path.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MonsterCompendium;

internal static class AttackDamage
{
    /// <summary>
    /// The order of this array sets the order in which Components yields types. Mask only tests the
    /// types listed here.
    /// </summary>
    private static readonly HitData.DamageType[] Types =
    {
        HitData.DamageType.Blunt,
        HitData.DamageType.Slash,
        HitData.DamageType.Pierce,
        HitData.DamageType.Fire,
        HitData.DamageType.Frost,
        HitData.DamageType.Lightning,
        HitData.DamageType.Poison,
        HitData.DamageType.Spirit,
        HitData.DamageType.Chop,
        HitData.DamageType.Pickaxe,
        HitData.DamageType.Damage,
        HitData.DamageType.NonPlayer,
    };

    public static IEnumerable<HitData.DamageType> Components(HitData.DamageType damage)
    {
        // Yields each listed flag that is set in damage, in array order, and drops bits that are
        // not listed. For example, Fire|Blunt yields Blunt, then Fire.
        return Types.Where(type => (damage & type) != 0);
    }

    public static HitData.DamageType? Resolve(
        Attack attack,
        ItemDrop.ItemData weapon,
        List<ItemDrop.ItemData> equipment
    )
    {
        var visited = new HashSet<GameObject>();
        // This is the weapon's own damage types at its quality. It is OR-ed into most branches
        // below.
        var primary = Mask(weapon.GetDamage(weapon.m_quality, 0f));
        switch (attack.m_attackType)
        {
            case Attack.AttackType.Horizontal:
            case Attack.AttackType.Vertical:
                // For melee, the result is known only when the trigger effects, the attack's
                // spawn-on-hit and the weapon's spawn-on-hit are all known.
                var effect = TriggerDamage(attack, weapon, visited);
                HitData.DamageType? direct = effect.HasValue ? primary | effect.Value : null;
                var spawned = SpawnDamage(
                    attack.m_spawnOnHitChance > 0f ? attack.m_spawnOnHit : null,
                    null,
                    visited
                );
                direct = direct.HasValue && spawned.HasValue ? direct.Value | spawned.Value : null;
                // The weapon's spawn-on-hit is included whatever its chance.
                var weaponSpawned = SpawnDamage(weapon.m_shared.m_spawnOnHit, null, visited);
                if (direct.HasValue && weaponSpawned.HasValue)
                    return direct.Value | weaponSpawned.Value;
                return null;
            case Attack.AttackType.Area:
                var specialEffect = TriggerDamage(attack, weapon, visited);
                if (specialEffect.HasValue)
                    return primary | specialEffect.Value;
                return null;
            case Attack.AttackType.Projectile:
                // With no ammo type, the attack's own projectile carries the weapon damage.
                if (string.IsNullOrEmpty(weapon.m_shared.m_ammoType))
                    return ProjectileDamage(attack.m_attackProjectile, primary, attack, visited);
                // Candidates are valid only when they resolve to one value.
                var candidates = equipment
                    .Where(item => item.m_shared.m_ammoType == weapon.m_shared.m_ammoType
                        && (item.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Ammo
                        || item.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Consumable))
                    .Select(ammo =>
                    {
                        // Each matching ammo item fires its own attack's projectile if it has one,
                        // otherwise the weapon attack's projectile, with the ammo damage added. A
                        // null result counts as a distinct value, so one null plus one known value
                        // gives two candidates and yields null, as does having no ammo at all.
                        var projectile = ammo.m_shared.m_attack?.m_attackProjectile;
                        return ProjectileDamage(
                            projectile ? projectile : attack.m_attackProjectile,
                            primary | Mask(ammo.GetDamage(ammo.m_quality, 0f)),
                            attack,
                            visited
                        );
                    })
                    .Distinct()
                    .Take(2)
                    .ToArray();
                return candidates.Length == 1 ? candidates[0] : null;
            case Attack.AttackType.None:
                // Attacks of type None are judged only by the trigger effects of the attack and
                // the weapon.
                var attackEffect = EffectDamage(attack.m_triggerEffect, visited);
                var weaponEffect = EffectDamage(weapon.m_shared.m_triggerEffect, visited);
                return attackEffect.HasValue && weaponEffect.HasValue
                    ? attackEffect.Value | weaponEffect.Value
                    : null;
            // Any other attack type is treated as unknown.
            default:
                return null;
        }
    }

    private static HitData.DamageType? TriggerDamage(
        Attack attack,
        ItemDrop.ItemData weapon,
        HashSet<GameObject> visited
    )
    {
        // Combines spawn-on-trigger with the attack's and the weapon's trigger effects. A null
        // from any of the three makes the result null.
        var spawn = SpawnDamage(attack.m_spawnOnTrigger, null, visited);
        var effect = EffectDamage(attack.m_triggerEffect, visited);
        var weaponEffect = EffectDamage(weapon.m_shared.m_triggerEffect, visited);
        return spawn.HasValue && effect.HasValue && weaponEffect.HasValue
            ? spawn.Value | effect.Value | weaponEffect.Value
            : null;
    }

    private static HitData.DamageType? EffectDamage(
        EffectList effects,
        HashSet<GameObject> visited
    )
    {
        // This starts at zero, not null, so a missing or empty effect list means "no damage"
        // rather than "unknown". Null and disabled entries are skipped.
        HitData.DamageType? result = default(HitData.DamageType);
        if (effects?.m_effectPrefabs != null)
        {
            foreach (var effect in effects.m_effectPrefabs)
            {
                if (effect == null || !effect.m_enabled) continue;
                var value = SpawnDamage(effect.m_prefab, null, visited);
                result = result.HasValue && value.HasValue ? result.Value | value.Value : null;
            }
        }
        return result;
    }

    private static HitData.DamageType? ProjectileDamage(
        GameObject prefab,
        HitData.DamageType damage,
        Attack attack,
        HashSet<GameObject> visited
    )
    {
        // Unlike SpawnDamage, a missing projectile prefab here gives null, because a ranged attack
        // without a projectile cannot be judged.
        return prefab ? SpawnDamage(prefab, damage, visited, attack) : null;
    }

    private static HitData.DamageType? SpawnDamage(
        GameObject prefab,
        HitData.DamageType? inherited,
        HashSet<GameObject> visited,
        Attack attack = null
    )
    {
        // A missing prefab, or one already on the current path, adds nothing, so a cycle ends with
        // zero instead of recursing forever.
        if (!prefab || !visited.Add(prefab)) return default(HitData.DamageType);
        HitData.DamageType? result = default(HitData.DamageType);
        // Only the first IProjectile found in the children is inspected. A prefab with none keeps
        // the result at zero.
        switch (prefab.GetComponentInChildren<IProjectile>())
        {
            case Projectile projectile:
                if (!projectile.m_onlySpawnedProjectilesDealDamage)
                    result = inherited ?? Mask(projectile.m_damage);
                // The attack's spawn-on-hit, when it is set and has a chance, is used instead of
                // the projectile's own.
                var fromAttack = attack != null && attack.m_spawnOnHit
                    && attack.m_spawnOnHitChance > 0f;
                var part = fromAttack
                    ? attack.m_spawnOnHit
                    : projectile.m_spawnOnHit;
                if (projectile.m_spawnCount > 0
                    && (fromAttack || projectile.m_spawnOnHitChance > 0f))
                {
                    // Spawned parts receive the inherited damage only when the projectile passes
                    // its hit data on.
                    var partInherited = projectile.m_projectilesInheritHitData ? inherited : null;
                    var next = SpawnDamage(part, partInherited, visited);
                    result = result.HasValue && next.HasValue ? result.Value | next.Value : null;
                }
                if (projectile.m_randomSpawnOnHitCount > 0
                    && projectile.m_randomSpawnOnHit != null)
                {
                    // Every random variant is included, since any one of them may be chosen.
                    foreach (var variant in projectile.m_randomSpawnOnHit)
                    {
                        var next = SpawnDamage(variant, null, visited);
                        result = result.HasValue && next.HasValue
                            ? result.Value | next.Value
                            : null;
                    }
                }
                break;
            case Aoe aoe:
                // An area effect uses the inherited damage only when it follows attack settings
                // and inherited damage exists. Otherwise it uses its base damage plus its
                // per-level damage.
                result = aoe.m_useAttackSettings && inherited.HasValue
                    ? inherited.Value
                    : Mask(aoe.m_damage) | Mask(aoe.m_damagePerLevel);
                break;
            case SpawnAbility spawn:
                result = SpawnDamage(spawn.m_aoePrefab, null, visited);
                if (spawn.m_spawnPrefab != null)
                {
                    foreach (var item in spawn.m_spawnPrefab)
                    {
                        var next = SpawnDamage(item, null, visited);
                        result = result.HasValue && next.HasValue
                            ? result.Value | next.Value
                            : null;
                    }
                }
                break;
            // This type contributes no damage of its own.
            case TriggerSpawnAbility:
                break;
            case not null:
                // Unknown projectile code may deal hidden damage. Emit no claim.
                result = null;
                break;
        }
        // Removing the prefab on exit lets sibling branches visit the same prefab again, so only
        // true cycles are cut short.
        visited.Remove(prefab);
        return result;
    }

    /// <summary>
    /// Returns the set of listed types whose amount is positive. For example, 10 slash and 5 fire
    /// gives Slash|Fire.
    /// </summary>
    internal static HitData.DamageType Mask(HitData.DamageTypes damage)
    {
        var result = default(HitData.DamageType);
        foreach (var type in Types)
            if (Combat.DamageOfType(damage, type) > 0f) result |= type;
        return result;
    }
}
