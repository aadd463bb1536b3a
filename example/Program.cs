// Starts the plug-in the loader's way, plays an encounter of each kind on the stand-in game, then
// opens the book and prints it. Give "French" as the argument to play in French.
using UnityEngine;
using UnityEngine.UI;
using Modifier = HitData.DamageModifier;

World.Start(args.FirstOrDefault() == "French" ? "French" : "English");
var player = Player.m_localPlayer;
var friend = World.Spawn<Player>("Player", "", World.Guest, new Vector3(5f, 0f, 0f));

// The local player and a friend on another peer hit a goblin.
var goblin = World.Spawn<Humanoid>("Goblin", "$enemy_goblin", World.Host, new Vector3(10f, 0f, 0f));
goblin.m_faction = Character.Faction.ForestMonsters;
goblin.m_damageModifiers = new HitData.DamageModifiers
{
    m_fire = Modifier.Weak, m_blunt = Modifier.Resistant, m_pierce = Modifier.VeryWeak,
};
World.Hit(goblin, player, new HitData.DamageTypes { m_fire = 10f, m_blunt = 10f });
World.Hit(goblin, friend, new HitData.DamageTypes { m_pierce = 10f });
World.Play(World.Guest, friend);
World.Play(World.Host, player);

// The goblin swings its club; a skeleton shoots an arrow.
goblin.m_rightItem = new ItemDrop.ItemData();
goblin.m_rightItem.m_shared.m_damages.m_blunt = 12f;
goblin.m_currentAttack = new Attack { m_attackType = Attack.AttackType.Horizontal };
World.Attack(goblin, "attack_slash");
var arrow = new GameObject("arrow");
arrow.AddComponent<Projectile>();
var skeleton = World.Spawn<Humanoid>("Skeleton", "$enemy_skeleton", World.Host, new Vector3(0f, 0f, 60f));
skeleton.m_rightItem = new ItemDrop.ItemData();
skeleton.m_rightItem.m_shared.m_damages.m_pierce = 20f;
skeleton.m_currentAttack = new Attack { m_attackType = Attack.AttackType.Projectile, m_attackProjectile = arrow };
World.Attack(skeleton, "bow_fire");

// The player walks past the goblin, a boar in the meadows and a two-star goblin chief in the Black Forest.
var boar = World.Spawn<Character>("Boar", "$enemy_boar", World.Host, new Vector3(300f, 0f, 0f));
boar.m_faction = Character.Faction.AnimalsVeg;
boar.gameObject.AddComponent<Tameable>();
var chief = World.Spawn<Humanoid>("Goblin_Elite", "$enemy_goblin_elite", World.Host, new Vector3(1500f, 0f, 0f));
chief.m_faction = Character.Faction.ForestMonsters;
chief.m_level = 3;
foreach (var place in new[] { goblin, boar, chief })
{
    player.transform.position = place.transform.position + new Vector3(0f, 0f, 5f);
    Frame.Run();
}

// The player opens the book and reads each creature's page.
World.PressKey(KeyCode.F7);
World.Labels("Title").Concat(World.Labels("Creatures")).ToList().ForEach(Console.WriteLine);
for (var row = 0; row < World.Labels("Creatures").Count; row++)
{
    Hud.instance.m_rootObject.GetComponentsInChildren<Button>()[row].onClick.Invoke();
    Console.WriteLine();
    World.Labels("Page").ForEach(Console.WriteLine);
}
