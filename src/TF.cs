using I2.Loc;

/// <summary>
/// Localised UI texts; a missing term gives the key itself, so the result is never null.
/// </summary>
public static class TF
{
    public static string GetEcoText(string key)
    {
        string text = ScriptLocalization.Get(key);
        return string.IsNullOrEmpty(text) ? key : text;
    }
}
