using System;
using System.Linq;
using TMPro;
using UnityEngine;

namespace MonsterCompendium;

/// <summary>
/// The compendium under the game's HUD: the creatures it knows on the left, the chosen one's page
/// on the right.
/// </summary>
internal sealed class Book
{
    private const float RowHeight = 32f;

    private readonly Catalog catalog;
    private readonly TMP_Text style;
    private readonly RectTransform root;
    private readonly BookScroll list;
    private readonly BookScroll page;

    public Creature Chosen { get; private set; }

    public Book(Catalog catalog, Creature chosen)
    {
        this.catalog = catalog;
        // Opening keeps the last chosen creature, or starts at the first one.
        Chosen = chosen ?? catalog.Known.FirstOrDefault();
        var hud = Hud.instance.m_rootObject.transform;
        style = hud.GetComponentInChildren<TMP_Text>(true);
        // Centred on the HUD, with the book texture behind it.
        root = BookUi.Rect("Compendium", hud);
        root.sizeDelta = new Vector2(900f, 620f);
        var texture = BookUi.LoadBookTexture();
        BookUi.Image(root, Color.white, null, true).sprite = Sprite.Create(texture,
            new Rect(0f, 0f, texture.width, texture.height), new Vector2(.5f, .5f));
        BookUi.Label(BookUi.Place("Title", root, 40f, 24f, 820f, 44f), style, BookText.Title, 34f,
            TextAlignmentOptions.Center);
        list = new BookScroll(BookUi.Place("Creatures", root, 40f, 84f, 300f, 500f), 300f, true, 30f);
        page = new BookScroll(BookUi.Place("Page", root, 370f, 84f, 490f, 500f), 490f, true, 30f);
        var top = ShowList();
        ShowPage(true);
        if (!list.Shows(top, RowHeight))
            list.Content.anchoredPosition = new Vector2(0f, top);
    }

    /// <summary>
    /// A fact observed while the book is open shows at once, and neither scroll moves.
    /// </summary>
    public void Refresh(Creature creature)
    {
        ShowList();
        if (creature == Chosen) ShowPage(false);
    }

    public void Close() => UnityEngine.Object.Destroy(root.gameObject);

    private void Choose(Creature creature)
    {
        Chosen = creature;
        ShowList();
        ShowPage(true);
    }

    /// <summary>
    /// Returns the top of the chosen creature's row.
    /// </summary>
    private float ShowList()
    {
        BookUi.Clear(list.Content);
        var y = 0f;
        var chosenTop = 0f;
        foreach (var creature in catalog.Known)
        {
            if (creature == Chosen) chosenTop = y;
            var row = BookUi.Place(creature.Prefab, list.Content, 0f, y, list.Width, RowHeight);
            var image = BookUi.Image(row, creature == Chosen ? new Color(1f, 1f, 1f, .25f) : Color.clear);
            BookUi.Button(row, image, () => Choose(creature));
            BookUi.Label(BookUi.Place("Name", row, 8f, 0f, list.Width - 16f, RowHeight), style,
                creature.Name, 22f);
            y += RowHeight;
        }
        list.SetHeight(y, false);
        return chosenTop;
    }

    private void ShowPage(bool reset)
    {
        BookUi.Clear(page.Content);
        var y = 0f;
        if (Chosen != null)
        {
            y = Line(Chosen.Name, 30f, y);
            foreach (var kind in Enum.GetValues<FactKind>())
            {
                var values = Chosen.Facts.Where(fact => fact.Kind == kind).Select(fact => fact.Value).ToList();
                if (values.Count == 0) continue;
                y = Line(BookText.Section(kind), 24f, y + 8f);
                foreach (var value in values)
                {
                    if (kind != FactKind.Damage)
                    {
                        y = Line(Text(kind, value), 20f, y, 16f);
                        continue;
                    }
                    // The type and the modifier stand side by side.
                    var (type, modifier) = BookText.DamageResponse(value);
                    Line(type, 20f, y, 16f, page.Width / 3f);
                    y = Line(modifier, 20f, y, 16f + page.Width / 3f);
                }
            }
        }
        page.SetHeight(y, reset);
    }

    private float Line(string text, float size, float y, float x = 0f, float width = -1f)
    {
        var height = size + 8f;
        BookUi.Label(BookUi.Place("Line", page.Content, x, y, width < 0f ? page.Width - x : width, height),
            style, text, size);
        return y + height;
    }

    /// <summary>
    /// An attack is stored by Plugin.ReleaseAttack as "trigger:types", or as the trigger alone
    /// when its types are unknown.
    /// </summary>
    private static string Text(FactKind kind, string value)
    {
        if (kind != FactKind.Attack) return BookText.Value(kind, value);
        var split = value.LastIndexOf(':');
        return split < 0
            ? BookText.Attack(value, null)
            : BookText.Attack(value[..split], (HitData.DamageType)int.Parse(value[(split + 1)..]));
    }
}
