/*
 * Observes how creatures' resistances treat each damage type that players deal, and records the
 * result as a fact about that creature. A transpiler swaps the ApplyResistance call in
 * Character.RPC_Damage for ApplyAndObserve. That method runs the original call first, then passes
 * the damage read before resistance to ObserveDamage. Hits by the local player are stored at once.
 * For other attackers, the types are packed into a routed RPC to the peer that owns the attacker,
 * whose ReceiveDamage checks and stores them. Two animation patches separately forward monster
 * attack triggers and releases to the plugin.
 */
namespace MonsterCompendium;

using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using HarmonyLib;

// Reads the damage that characters receive: what is about to hit them
// (DamageTypes), and the multiplier that the engine applies (DamageModifiers).

internal static class Combat
{
    /// <summary>
    /// ObserveDamage sends its packets under this routed RPC name, so the receiving side must
    /// listen under the same string to reach ReceiveDamage.
    /// </summary>
    internal const string DamageResultRpc = "example.monstercompendium.damage.v1";

    /// <summary>
    /// Each entry's position is both its bit in ObserveDamage's mask and its type byte in the
    /// packet, so sender and receiver need the same order.
    /// </summary>
    private static readonly HitData.DamageType[] Types = new[]
    {
        HitData.DamageType.Blunt, HitData.DamageType.Slash, HitData.DamageType.Pierce,
        HitData.DamageType.Chop, HitData.DamageType.Pickaxe, HitData.DamageType.Fire,
        HitData.DamageType.Frost, HitData.DamageType.Lightning, HitData.DamageType.Poison,
        HitData.DamageType.Spirit,
    };

    // Replaces the call that applies resistances in RPC_Damage, so the resolved
    // modifiers are observed exactly once without changing the engine's order or values.
    private static void ApplyAndObserve(HitData hit, HitData.DamageModifiers modifiers,
        out HitData.DamageModifier result, Character target)
    {
        // Read before ApplyResistance so the check sees which types the incoming hit carried, not
        // what is left after resistance.
        var before = hit.m_damage;
        // The engine's call runs first and unchanged, so hit and result hold what RPC_Damage would
        // have seen anyway.
        hit.ApplyResistance(modifiers, out result);

        var plugin = Plugin.Instance;
        // Unity's bool conversion also rejects destroyed objects; hits on players are never
        // recorded.
        if (!plugin || !target || target.IsPlayer())
        {
            return;
        }

        // Observation errors are logged and swallowed so they cannot interrupt the rest of
        // RPC_Damage.
        try
        {
            ObserveDamage(plugin, target, hit, before, modifiers);
        }
        catch (Exception exception)
        {
            plugin.LogObservationError(exception);
        }
    }

    private static void ObserveDamage(Plugin plugin, Character target, HitData hit,
        HitData.DamageTypes damage, HitData.DamageModifiers modifiers)
    {
        // Only damage from a live Player is observed; the pattern also filters out null and
        // non-player attackers.
        if (hit.GetAttacker() is not Player attacker || !attacker)
        {
            return;
        }

        var creature = plugin.Catalog.Find(target);
        if (creature == null)
        {
            return;
        }

        var weakSpotIndex = hit.m_weakSpot;
        // A weak-spot index below zero, past the array, or pointing at a null entry counts as a
        // body hit.
        var weakSpot = weakSpotIndex >= 0 && target.m_weakSpots != null &&
                       weakSpotIndex < target.m_weakSpots.Length &&
                       target.m_weakSpots[weakSpotIndex];

        // Local damage is stored directly. For a remote attacker, aggregate every
        // observed type and modifier into a single routed RPC sent to the owner of
        // the attacker's ZDO.
        var local = Player.m_localPlayer;
        var mask = 0u;
        for (var index = 0; index < Types.Length; index++)
        {
            if (DamageOfType(damage, Types[index]) <= 0f)
            {
                continue;
            }
            var modifier = modifiers.GetModifier(Types[index]);
            // Ignore and undefined modifiers are dropped here and again in ReceiveDamage, so
            // stored facts only name defined modifiers.
            if (modifier == HitData.DamageModifier.Ignore ||
                !Enum.IsDefined(typeof(HitData.DamageModifier), modifier))
            {
                continue;
            }
            if (attacker == local)
            {
                StoreDamage(plugin, creature, Types[index], modifier, weakSpot);
            }
            else
            {
                // For example, a remote hit with slash (index 1) and fire (index 5) gives mask
                // 0b100010, which is 34. A local attacker never sets a bit, so it returns below.
                mask |= 1u << index;
            }
        }
        if (mask == 0)
        {
            return;
        }

        var routing = ZRoutedRpc.instance;
        var attackerId = attacker.GetZDOID();
        // Owner 0 means there is no ZDO or no owner. If this peer owns the attacker, there is
        // nobody else to tell.
        var owner = ZDOMan.instance?.GetZDO(attackerId)?.GetOwner() ?? 0L;
        if (routing == null || owner == 0L || owner == ZNet.GetUID())
        {
            return;
        }

        // Layout: attacker ZDOID, target ZDOID, weak-spot flag, then one (type index, modifier)
        // byte pair per set bit, in array order. ReceiveDamage depends on exactly this layout.
        var packet = new ZPackage();
        packet.Write(attackerId);
        packet.Write(target.GetZDOID());
        packet.Write(weakSpot);
        for (var index = 0; index < Types.Length; index++)
        {
            if ((mask & (1u << index)) == 0)
            {
                continue;
            }
            packet.Write((byte)index);
            packet.Write((byte)modifiers.GetModifier(Types[index]));
        }
        routing.InvokeRoutedRPC(owner, DamageResultRpc, packet);
    }

    internal static void ReceiveDamage(long sender, ZPackage packet)
    {
        var plugin = Plugin.Instance;
        var local = Player.m_localPlayer;
        if (!plugin || !local || packet == null)
        {
            return;
        }

        try
        {
            var size = packet.Size();
            // Expects a 25-byte header plus one to ten two-byte pairs. Two pairs make 29 bytes,
            // while 25, 47 or an even total are refused. The first ZDOID must be this client's
            // player, so packets for another attacker are ignored.
            if (size <= 25 || size > 25 + 2 * Types.Length || (size - 25) % 2 != 0 ||
                packet.ReadZDOID() != local.GetZDOID())
            {
                return;
            }

            var targetId = packet.ReadZDOID();
            var zdo = ZDOMan.instance?.GetZDO(targetId);
            // Only the peer that owns the target creature's ZDO may report damage on it.
            if (zdo == null || zdo.GetOwner() != sender)
            {
                return;
            }

            var creature = plugin.Catalog.Find(zdo);
            if (creature == null)
            {
                return;
            }
            var weakSpot = packet.ReadBool();
            // Reads pairs until the end of the packet; a bad index or modifier skips only that
            // pair.
            while (packet.GetPos() < size)
            {
                var typeIndex = packet.ReadByte();
                var rawModifier = (HitData.DamageModifier)packet.ReadByte();
                if (typeIndex >= Types.Length ||
                    rawModifier == HitData.DamageModifier.Ignore ||
                    !Enum.IsDefined(typeof(HitData.DamageModifier), rawModifier))
                {
                    continue;
                }
                StoreDamage(plugin, creature, Types[typeIndex], rawModifier, weakSpot);
            }
        }
        catch (Exception exception)
        {
            plugin.LogObservationError(exception);
        }
    }

    private static void StoreDamage(Plugin plugin, Creature creature,
        HitData.DamageType type, HitData.DamageModifier modifier, bool weakSpot)
    {
        // The fact text is type, modifier and hit location, for example Slash:Resistant:weakspot.
        plugin.Observe(creature, FactKind.Damage,
            $"{type}:{modifier}:{(weakSpot ? "weakspot" : "body")}");
    }

    /// <summary>
    /// Any type not listed returns 0, which ObserveDamage treats as absent from the hit.
    /// </summary>
    internal static float DamageOfType(HitData.DamageTypes damage, HitData.DamageType type)
        => type switch
        {
            HitData.DamageType.Blunt => damage.m_blunt,
            HitData.DamageType.Slash => damage.m_slash,
            HitData.DamageType.Pierce => damage.m_pierce,
            HitData.DamageType.Chop => damage.m_chop,
            HitData.DamageType.Pickaxe => damage.m_pickaxe,
            HitData.DamageType.Fire => damage.m_fire,
            HitData.DamageType.Frost => damage.m_frost,
            HitData.DamageType.Lightning => damage.m_lightning,
            HitData.DamageType.Poison => damage.m_poison,
            HitData.DamageType.Spirit => damage.m_spirit,
            HitData.DamageType.Damage => damage.m_damage,
            HitData.DamageType.NonPlayer => damage.m_nonPlayer,
            _ => 0f
        };

    [HarmonyPatch(typeof(ZSyncAnimation), "RPC_SetTrigger")]
    private static class AttackTrigger
    {
        /// <summary>
        /// __1 is Harmony's injection of the patched method's second argument, used here as the
        /// trigger name. The animator's parent Humanoid identifies the monster.
        /// </summary>
        private static void Postfix(ZSyncAnimation __instance, string __1)
        {
            var plugin = Plugin.Instance;
            if (!plugin || !Player.m_localPlayer)
            {
                return;
            }

            try
            {
                var monster = __instance.GetComponentInParent<Humanoid>();
                if (monster && !monster.IsPlayer())
                {
                    plugin.QueueAttack(monster, __1);
                }
            }
            catch (Exception exception)
            {
                plugin.LogObservationError(exception);
            }
        }
    }

    [HarmonyPatch(typeof(Humanoid), "OnAttackTrigger")]
    private static class AttackReleased
    {
        /// <summary>
        /// Runs after the engine's OnAttackTrigger and hands non-player humanoids to ReleaseAttack.
        /// Like the trigger patch, it does nothing without a local player.
        /// </summary>
        private static void Postfix(Humanoid __instance)
        {
            var plugin = Plugin.Instance;
            if (!plugin || !Player.m_localPlayer || __instance.IsPlayer())
            {
                return;
            }

            try
            {
                plugin.ReleaseAttack(__instance);
            }
            catch (Exception exception)
            {
                plugin.LogObservationError(exception);
            }
        }
    }

    [HarmonyPatch(typeof(Character), "RPC_Damage")]
    private static class DamageResolution
    {
        /// <summary>
        /// At each ApplyResistance call the stack already holds hit, modifiers and the result
        /// address. Pushing ldarg_0, the damaged Character, before calling the static
        /// ApplyAndObserve supplies its fourth parameter. Every such call in the method is
        /// replaced.
        /// </summary>
        private static IEnumerable<CodeInstruction> Transpiler(
            IEnumerable<CodeInstruction> instructions)
        {
            var original = AccessTools.Method(typeof(HitData), nameof(HitData.ApplyResistance));
            var replacement = AccessTools.Method(typeof(Combat), nameof(ApplyAndObserve));
            foreach (var instruction in instructions)
            {
                if (!instruction.Calls(original))
                {
                    yield return instruction;
                    continue;
                }

                var target = new CodeInstruction(OpCodes.Ldarg_0);
                // Labels and exception blocks move to the first new instruction, so jumps and try
                // regions that pointed at the old call still land on the replacement.
                target.labels.AddRange(instruction.labels);
                target.blocks.AddRange(instruction.blocks);
                yield return target;
                yield return new CodeInstruction(OpCodes.Call, replacement);
            }
        }
    }
}
