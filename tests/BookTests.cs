/*
 * Drives the book through World: the key opens and closes it, labels are read per part, and
 * creature buttons found by name under Hud.instance.m_rootObject are clicked by invoking onClick.
 * Content gives the content rect of a named ScrollRect, whose anchoredPosition.y the tests read as
 * the scroll position.
 */
using MonsterCompendium;
using UnityEngine;
using UnityEngine.UI;

public class BookTests
{
    private static void Click(string creature) => Hud.instance.m_rootObject.GetComponentsInChildren<Button>()
        .First(button => button.name == creature).onClick.Invoke();

    private static RectTransform Content(string part) => Hud.instance.m_rootObject
        .GetComponentsInChildren<ScrollRect>().First(scroll => scroll.name == part).content;

    [Fact]
    public void The_key_opens_the_book_in_French_and_a_button_shows_another_creatures_page()
    {
        World.Start("French");
        var goblin = World.Spawn<Humanoid>("Goblin", "$enemy_goblin", World.Host, new Vector3(100f, 0f, 0f));
        goblin.m_damageModifiers.m_fire = HitData.DamageModifier.Weak;
        World.Spawn<Character>("Boar", "$enemy_boar", World.Host, new Vector3(5f, 0f, 0f));
        World.Hit(goblin, Player.m_localPlayer, new HitData.DamageTypes { m_fire = 10f });

        World.PressKey(Plugin.BookKey);

        Assert.Equal(new[] { "Bestiaire" }, World.Labels("Title"));
        Assert.Equal(new[] { "Gobelin", "Réactions aux dégâts", "Feu", "vulnérable" }, World.Labels("Page"));
        Click("Boar");
        // The boar is never hit, yet its page must list an observed level.
        Assert.Equal(new[] { "Sanglier", "Niveaux observés", "Sans étoile" }, World.Labels("Page").Take(3));
        World.PressKey(Plugin.BookKey);
        Assert.Empty(World.Labels());
    }

    [Fact]
    public void Reopening_scrolls_to_the_chosen_creature_and_new_facts_keep_the_page_where_it_was()
    {
        World.Start();
        var monsters = Enumerable.Range(10, 20).Select(number => World.Spawn<Humanoid>(
            $"Monster{number}", "", World.Host, new Vector3(number - 10f, 0f, 0f))).ToList();
        Frame.Run();
        World.PressKey(Plugin.BookKey);
        Click("Monster29");
        World.PressKey(Plugin.BookKey);
        World.PressKey(Plugin.BookKey);
        // Monster29 is the twentieth of Monster10 to Monster29, whose names sort in spawn order,
        // so the list is moved by 19 rows of 32.
        Assert.Equal(19 * 32f, Content("Creatures").anchoredPosition.y);

        Content("Page").anchoredPosition = new Vector2(0f, 40f);
        World.Hit(monsters[^1], Player.m_localPlayer, new HitData.DamageTypes { m_fire = 10f });
        Assert.Contains("Fire", World.Labels("Page"));
        // A new fact on the shown creature must keep the page at 40; choosing another creature
        // resets it to 0.
        Assert.Equal(40f, Content("Page").anchoredPosition.y);
        Click("Monster28");
        Assert.Equal(0f, Content("Page").anchoredPosition.y);
    }
}
