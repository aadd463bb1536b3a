/*
 * Small helpers that build the compendium's uGUI pieces. They create and place rect transforms,
 * stretch them with insets, and add images, buttons and text that copy their look from template
 * components. They also clear a container's children and load the embedded book texture.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MonsterCompendium;

internal static class BookUi
{
    public static RectTransform Rect(string name, Transform parent)
    {
        var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
        // Passing false keeps the new rect's local layout values instead of preserving its world
        // position.
        rect.SetParent(parent, false);
        return rect;
    }

    public static RectTransform Place(
        string name,
        Transform parent,
        float x,
        float y,
        float width,
        float height
    )
    {
        var rect = Rect(name, parent);
        // The pivot and anchors are top-left and y counts downward, so Place(name, p, 10, 20, w,
        // h) gives anchoredPosition (10, -20).
        rect.pivot = rect.anchorMax
            = rect.anchorMin = new Vector2(0f, 1f);
        rect.anchoredPosition = new Vector2(x, -y);
        rect.sizeDelta = new Vector2(width, height);
        return rect;
    }

    public static void Fill(RectTransform rect, float left = 0f, float top = 0f,
        float right = 0f, float bottom = 0f)
    {
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        // offsetMax is negated so that positive right and top values move the edges inward.
        rect.offsetMin = new Vector2(left, bottom);
        rect.offsetMax = new Vector2(-right, -top);
    }

    public static Image Image(RectTransform rect, Color color, Image template = null,
        bool raycast = false)
    {
        var image = rect.gameObject.AddComponent<Image>();
        image.color = color;
        image.raycastTarget = raycast;
        // Only the sprite, the slicing type and the pixel density come from the template. The
        // color always comes from the argument.
        if (template)
        {
            image.sprite = template.sprite;
            image.type = template.type;
            image.pixelsPerUnitMultiplier = template.pixelsPerUnitMultiplier;
        }
        return image;
    }

    public static Button Button(RectTransform rect, Image target, System.Action click)
    {
        var button = rect.gameObject.AddComponent<Button>();
        // The target must take raycasts, or clicks would never reach the button.
        target.raycastTarget = true;
        button.targetGraphic = target;
        button.navigation = new Navigation { mode = Navigation.Mode.None };
        button.colors = new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = new Color(1f, 0.84f, 0.57f),
            pressedColor = new Color(0.86f, 0.67f, 0.42f),
            selectedColor = Color.white,
            disabledColor = new Color(0.68f, 0.66f, 0.64f),
            colorMultiplier = 1f,
            fadeDuration = 0.08f,
        };
        button.onClick.AddListener(() => click());
        return button;
    }

    public static TextMeshProUGUI Label(RectTransform rect, TMP_Text template, string text,
        float size, TextAlignmentOptions alignment = TextAlignmentOptions.Left,
        bool wrap = false)
    {
        // The font, material, style and color come from the template, while size and alignment
        // come from the arguments. Overflowing text ends in an ellipsis, and the label never
        // blocks clicks.
        var result = rect.gameObject.AddComponent<TextMeshProUGUI>();
        result.font = template.font;
        result.fontSharedMaterial = template.fontSharedMaterial;
        result.fontStyle = template.fontStyle;
        result.color = template.color;
        result.fontSize = size;
        result.alignment = alignment;
        result.textWrappingMode = wrap ? TextWrappingModes.Normal : TextWrappingModes.NoWrap;
        result.overflowMode = TextOverflowModes.Ellipsis;
        result.raycastTarget = false;
        result.text = text;
        return result;
    }

    public static void Clear(RectTransform parent)
    {
        foreach (Transform child in parent)
        {
            // Destroy takes effect later in the frame, so deactivating first hides the child at
            // once.
            child.gameObject.SetActive(false);
            Object.Destroy(child.gameObject);
        }
    }

    public static Texture2D LoadBookTexture()
    {
        using var source = typeof(BookUi).Assembly
            .GetManifestResourceStream($"{nameof(MonsterCompendium)}.assets.book.png")!;
        // Reads the whole embedded PNG, named after the namespace, into memory.
        var data = new byte[source.Length];
        using (var reader = new BinaryReader(source))
            data = reader.ReadBytes(data.Length);
        // The 2x2 size is only a start: LoadImage resizes the texture to the PNG. Passing true
        // drops the CPU-side copy once the image is uploaded.
        var texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
        ImageConversion.LoadImage(texture, data, true);
        return texture;
    }
}
