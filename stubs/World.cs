// Stand-in for the game's world and screen: biomes, their names, the selected language and its
// words, and the HUD that the book is built under.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

public sealed class Heightmap : MonoBehaviour
{
    public enum Biome { None, Meadows, BlackForest, Swamp, Mountain, Plains, Mistlands, AshLands, DeepNorth }

    /// <summary>The stand-in world lays its biomes in rings 1000 wide around the centre.</summary>
    public static Biome FindBiome(Vector3 point)
    {
        var ring = (int)(Vector3.Distance(point, new Vector3(0f, point.y, 0f)) / 1000f);
        return (Biome)Math.Min(ring + 1, (int)Biome.DeepNorth);
    }
}

public static class BiomeSector
{
    public static string GetBiomeName(Heightmap.Biome biome) => "$biome_" + biome.ToString().ToLowerInvariant();
}

public sealed class Localization
{
    public static Localization instance;
    private readonly Dictionary<string, string> m_words = new();
    private string m_language = "English";

    public Localization() => instance = this;

    /// <summary>Selects a language and its words, as the game loads its translation file.</summary>
    public void SetupLanguage(string language, IDictionary<string, string> words)
    {
        m_language = language;
        m_words.Clear();
        foreach (var word in words) m_words[word.Key] = word.Value;
    }

    public string GetSelectedLanguage() => m_language;

    /// <summary>Replaces each $word with its text; a word it lacks stays as its key.</summary>
    public string Localize(string text) => Regex.Replace(text, @"\$(\w+)",
        match => m_words.GetValueOrDefault(match.Groups[1].Value, match.Groups[1].Value));
}

public sealed class Hud : MonoBehaviour
{
    public static Hud instance;
    public GameObject m_rootObject;

    /// <summary>A 1920 by 1080 screen with one label in the game's text style.</summary>
    private void Awake()
    {
        instance = this;
        m_rootObject = new GameObject("root", typeof(RectTransform));
        m_rootObject.transform.SetParent(transform, false);
        ((RectTransform)m_rootObject.transform).sizeDelta = new Vector2(1920f, 1080f);
        var label = new GameObject("HealthText", typeof(RectTransform), typeof(TextMeshProUGUI));
        label.transform.SetParent(m_rootObject.transform, false);
        var text = label.GetComponent<TextMeshProUGUI>();
        text.font = new TMP_FontAsset { name = "Norse" };
        text.fontSharedMaterial = new Material();
        text.color = new Color(1f, .9f, .7f);
    }
}
