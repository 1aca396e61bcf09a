/// <summary>
/// Animated unit kinds; the values equal the cell numbers of the units.
/// </summary>
public enum AnimType
{
    Undefined = 0,
    Sun = 1,
    Flower = 2,
    Caterpillar = 3,
    Bird = 4,
    Human = 5,
    BoyScout = 6,
    Alien = 7
}
