/// <summary>
/// Supported languages, numbered 0 to 19 in declaration order; these integers index the
/// per-language lists of the localizer classes.
/// </summary>
public static class LocalizerLanguage
{
    public enum Enum
    {
        English = 0,
        German,
        French,
        Italian,
        Spanish,
        Dutch,
        PortugueseEU,
        PortugueseBR,
        Russian,
        Polish,
        Czech,
        Swedish,
        Indonesian,
        Ukraine,
        Turkish,
        Hungary,
        Japanese,
        Korean,
        ChineseTraditional,
        ChineseSimplified,
    }
}
