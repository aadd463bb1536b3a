/*
 * Builds a vertical scroll view inside root: a masked viewport, a content rect anchored to the
 * top, and, optionally, a scrollbar whose look is copied from a template scrollbar. Callers fill
 * Content, then set its height with SetHeight and ask Shows whether a row is fully in view.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MonsterCompendium;

internal sealed class BookScroll
{
    private readonly ScrollRect scroll;

    public RectTransform Content { get; }
    public float Width { get; }

    public BookScroll(RectTransform root, float width, bool showScrollbar,
        float scrollSensitivity, Scrollbar style = null)
    {
        // This is the usable content width. The 24 or 12 matches the viewport insets of 6+18 or
        // 6+6.
        Width = width - (showScrollbar ? 24 : 12);
        var viewport = BookUi.Rect("Viewport", root);
        BookUi.Fill(viewport, 6f, 6f, showScrollbar ? 18f : 6f, 6f);
        viewport.gameObject.AddComponent<RectMask2D>();
        // A clear image that takes raycasts lets drags and the mouse wheel work over empty parts
        // of the viewport.
        BookUi.Image(viewport, Color.clear, null, true);
        Content = BookUi.Rect("Content", viewport);
        // Content is pinned to the top and spans the full width. Its height comes only from
        // SetHeight.
        Content.anchorMin = new Vector2(0f, 1f);
        Content.anchorMax = new Vector2(1f, 1f);
        Content.pivot = new Vector2(0f, 1f);
        Content.anchoredPosition = Vector2.zero;
        Content.sizeDelta = Vector2.zero;

        scroll = root.gameObject.AddComponent<ScrollRect>();
        scroll.content = Content;
        scroll.viewport = viewport;
        scroll.horizontal = false;
        scroll.movementType = ScrollRect.MovementType.Clamped;
        scroll.scrollSensitivity = scrollSensitivity;
        if (!showScrollbar) return;
        var track = BookUi.Rect("Scrollbar", root);
        track.anchorMin = new Vector2(1f, 0f);
        track.anchorMax = Vector2.one;
        track.offsetMin = new Vector2(-14f, 7f);
        track.offsetMax = new Vector2(-6f, -7f);
        // The track copies the template's image if there is one, otherwise it falls back to a
        // fixed brown.
        var image = style ? style.GetComponent<Image>() : null;
        BookUi.Image(track, image ? image.color : new Color(.10f, .065f, .038f, .78f),
            image, true);
        var area = BookUi.Rect("Sliding area", track);
        BookUi.Fill(area, 1f, 1f, 1f, 1f);
        var thumb = BookUi.Rect("Thumb", area);
        BookUi.Fill(thumb, 0f, 0f, 0f, 0f);
        var thumbImage = style && style.targetGraphic is Image graphic
            ? graphic : null;
        var thumbGraphic = BookUi.Image(
            thumb,
            thumbImage
                ? thumbImage.color
                : new Color(.72f, .49f, .27f, .90f),
            thumbImage,
            true
        );
        var scrollbar = track.gameObject.AddComponent<Scrollbar>();
        scrollbar.handleRect = thumb;
        scrollbar.targetGraphic = thumbGraphic;
        scrollbar.direction = Scrollbar.Direction.BottomToTop;
        scrollbar.navigation = new Navigation { mode = Navigation.Mode.None };
        scroll.verticalScrollbar = scrollbar;
        scroll.verticalScrollbarVisibility =
            ScrollRect.ScrollbarVisibility.AutoHide;
    }

    /// <summary>
    /// Setting reset also stops any scroll inertia and jumps back to the top.
    /// </summary>
    public void SetHeight(float height, bool reset = true)
    {
        Content.sizeDelta = new Vector2(0f, height);
        if (!reset) return;
        scroll.StopMovement();
        Content.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// Content.anchoredPosition.y is the scroll offset from the top, and a 1-unit tolerance applies
    /// at both ends. With an offset of 100 and a viewport 300 high, a row at 120 of height 50
    /// shows, but a row at 380 ends at 430, which is past 401, so it does not.
    /// </summary>
    public bool Shows(float top, float height)
    {
        float visible = Content.anchoredPosition.y;
        return top + 1f >= visible
               && top + height <= visible + scroll.viewport.rect.height + 1f;
    }
}
