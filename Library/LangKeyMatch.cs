/*
 * Defines three match levels, None, Partial and Complete, valued 0, 1 and 2.
 */
namespace Library
{
    public enum LangKeyMatch
    {
        None = 0,
        Partial = 1,
        Complete = 2
    }
}
