/*
 * Starts the world, then checks that patches owned by the plugin's GUID sit on three game methods
 * and that the damage-result RPC is registered, both at first and again after a new ZRoutedRpc and
 * a frame.
 */
using System.Reflection;
using BepInEx;
using HarmonyLib;
using MonsterCompendium;
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    [Fact]
    public void The_loaded_plugin_patches_the_game_and_registers_its_rpc_in_each_world()
    {
        World.Start();

        var guid = typeof(Plugin).GetCustomAttribute<BepInPlugin>().GUID;

        foreach (var method in new[]
        {
            AccessTools.Method(typeof(Character), "RPC_Damage"),
            AccessTools.Method(typeof(ZSyncAnimation), "RPC_SetTrigger"),
            AccessTools.Method(typeof(Humanoid), "OnAttackTrigger"),
        })
            Assert.Contains(guid, Harmony.GetPatchInfo(method).Owners);
        Assert.True(ZRoutedRpc.instance.IsRegistered(Combat.DamageResultRpc));
        // The second check passes only if the RPC is registered again after this new instance is
        // created and a frame runs.
        new ZRoutedRpc();
        Frame.Run();
        Assert.True(ZRoutedRpc.instance.IsRegistered(Combat.DamageResultRpc));
    }
}
