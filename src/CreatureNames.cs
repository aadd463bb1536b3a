using System.Text.RegularExpressions;

namespace MonsterCompendium;

internal static class CreatureNames
{
    /// <summary>
    /// Splits an identifier at underscores and where a capital follows a small letter, in sentence
    /// case. For example, "attack_slash" gives "Attack slash" and "Greydwarf_Elite" gives
    /// "Greydwarf elite".
    /// </summary>
    public static string Words(string identifier)
    {
        var words = Regex.Replace(identifier, "(?<=[a-z0-9])(?=[A-Z])|_+", " ").Trim().ToLowerInvariant();
        return words.Length == 0 ? words : char.ToUpperInvariant(words[0]) + words[1..];
    }
}
