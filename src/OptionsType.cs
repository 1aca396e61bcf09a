public enum OptionsType
{
    Sound,
    Music,
    Vibro,
    GQuality
}
