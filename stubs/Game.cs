// Stand-in for the game's own classes that the plug-in calls: characters, hits and their
// resistances, attacks, items and the parts that spawn damage. Damage is really resisted and
// taken; what is not the plug-in's concern (animation, physics, drawing) is left out.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public sealed class HitData
{
    [Flags]
    public enum DamageType
    {
        Blunt = 1, Slash = 2, Pierce = 4, Chop = 8, Pickaxe = 16, Fire = 32, Frost = 64,
        Lightning = 128, Poison = 256, Spirit = 512, Damage = 1024, NonPlayer = 2048,
    }

    public enum DamageModifier
    {
        Normal, SlightlyResistant, Resistant, VeryResistant, Immune, SlightlyWeak, Weak, VeryWeak,
        Ignore,
    }

    public struct DamageTypes
    {
        public float m_damage, m_blunt, m_slash, m_pierce, m_chop, m_pickaxe, m_fire, m_frost,
            m_lightning, m_poison, m_spirit, m_nonPlayer;
    }

    /// <summary>One modifier for each damage type, under the same field name.</summary>
    public struct DamageModifiers
    {
        public DamageModifier m_blunt, m_slash, m_pierce, m_chop, m_pickaxe, m_fire, m_frost,
            m_lightning, m_poison, m_spirit;

        public DamageModifier GetModifier(DamageType type) =>
            typeof(DamageModifiers).GetField(FieldName(type))?.GetValue(this) is DamageModifier modifier
                ? modifier : DamageModifier.Normal;
    }

    private static readonly float[] Factors = { 1f, .75f, .5f, .25f, 0f, 1.25f, 1.5f, 2f, 0f };

    public DamageTypes m_damage;
    public short m_weakSpot = -1;
    public Character m_attacker;

    private static string FieldName(DamageType type) =>
        "m_" + char.ToLowerInvariant(type.ToString()[0]) + type.ToString()[1..];

    public Character GetAttacker() => m_attacker;

    public float GetTotalDamage()
    {
        var total = 0f;
        foreach (var field in typeof(DamageTypes).GetFields()) total += (float)field.GetValue(m_damage);
        return total;
    }

    /// <summary>
    /// Scales each type by its modifier. The result is the modifier of the largest type before
    /// scaling.
    /// </summary>
    public void ApplyResistance(DamageModifiers modifiers, out DamageModifier significant)
    {
        significant = DamageModifier.Normal;
        object damage = m_damage;
        var largest = 0f;
        foreach (var type in Enum.GetValues<DamageType>())
        {
            var field = typeof(DamageTypes).GetField(FieldName(type));
            var amount = (float)field.GetValue(damage);
            var modifier = modifiers.GetModifier(type);
            if (amount > largest) (largest, significant) = (amount, modifier);
            field.SetValue(damage, amount * Factors[(int)modifier]);
        }
        m_damage = (DamageTypes)damage;
    }
}

public class WeakSpot : MonoBehaviour
{
}

public class Character : MonoBehaviour
{
    public enum Faction
    {
        Players, AnimalsVeg, ForestMonsters, Undead, Demon, MountainMonsters, SeaMonsters,
        PlainsMonsters, Boss, MistlandsMonsters, PlayerSpawned, DeepNorth,
    }

    private static readonly List<Character> s_characters = new();

    public string m_name = "";
    public Faction m_faction;
    public int m_level = 1;
    public float m_health = 100f;
    public HitData.DamageModifiers m_damageModifiers;
    public WeakSpot[] m_weakSpots = Array.Empty<WeakSpot>();
    public ZDOID m_zdoid;

    protected virtual void Awake() => s_characters.Add(this);

    public static List<Character> GetAllCharacters()
    {
        s_characters.RemoveAll(character => !character);
        return s_characters;
    }

    public virtual bool IsPlayer() => false;
    public ZDOID GetZDOID() => m_zdoid;
    public int GetLevel() => m_level;
    public Faction GetFaction() => m_faction;

    /// <summary>The owner of this character works out a hit: resistances, then health.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_Damage(long sender, HitData hit)
    {
        hit.ApplyResistance(m_damageModifiers, out _);
        m_health -= hit.GetTotalDamage();
    }
}

public sealed class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new();

    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;
}

public class Humanoid : Character
{
    public Attack m_currentAttack;
    public ItemDrop.ItemData m_rightItem;
    private readonly Inventory m_inventory = new();

    public ItemDrop.ItemData GetCurrentWeapon() => m_rightItem;
    public Inventory GetInventory() => m_inventory;

    /// <summary>The animation event at which the current attack goes off.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnAttackTrigger()
    {
    }
}

public class Player : Humanoid
{
    public static Player m_localPlayer;

    public override bool IsPlayer() => true;
}

public sealed class Attack
{
    public enum AttackType { Horizontal, Vertical, Projectile, None, Area }

    public AttackType m_attackType;
    public GameObject m_attackProjectile;
    public GameObject m_spawnOnHit;
    public float m_spawnOnHitChance;
    public GameObject m_spawnOnTrigger;
    public EffectList m_triggerEffect = new();
}

public sealed class ItemDrop : MonoBehaviour
{
    public sealed class ItemData
    {
        public enum ItemType { None, Material, Consumable, OneHandedWeapon, Bow, Ammo }

        public sealed class SharedData
        {
            public ItemType m_itemType;
            public string m_ammoType = "";
            public HitData.DamageTypes m_damages;
            public Attack m_attack;
            public GameObject m_spawnOnHit;
            public EffectList m_triggerEffect = new();
        }

        public SharedData m_shared = new();
        public int m_quality = 1;

        /// <summary>
        /// Ignores quality and worldLevel and returns the shared damages unchanged; the game's
        /// method raises the damage with quality.
        /// </summary>
        public HitData.DamageTypes GetDamage(int quality, float worldLevel) => m_shared.m_damages;
    }
}

public sealed class EffectList
{
    public sealed class EffectData
    {
        public bool m_enabled = true;
        public GameObject m_prefab;
    }

    public EffectData[] m_effectPrefabs = Array.Empty<EffectData>();
}

public interface IProjectile
{
}

public sealed class Projectile : MonoBehaviour, IProjectile
{
    public HitData.DamageTypes m_damage;
    public bool m_onlySpawnedProjectilesDealDamage;
    public GameObject m_spawnOnHit;
    public float m_spawnOnHitChance;
    public int m_spawnCount;
    public bool m_projectilesInheritHitData;
    public int m_randomSpawnOnHitCount;
    public List<GameObject> m_randomSpawnOnHit = new();
}

public sealed class Aoe : MonoBehaviour, IProjectile
{
    public bool m_useAttackSettings;
    public HitData.DamageTypes m_damage;
    public HitData.DamageTypes m_damagePerLevel;
}

public sealed class SpawnAbility : MonoBehaviour, IProjectile
{
    public GameObject m_aoePrefab;
    public GameObject[] m_spawnPrefab = Array.Empty<GameObject>();
}

public sealed class TriggerSpawnAbility : MonoBehaviour, IProjectile
{
}

public sealed class ZSyncAnimation : MonoBehaviour
{
    /// <summary>Every peer sets the animation trigger that the owner sends.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_SetTrigger(long sender, string name)
    {
    }
}

public sealed class Tameable : MonoBehaviour
{
}
