/// <summary>
/// Small shared helpers: a four-step scale and a test for text that is there.
/// </summary>
public static class TT {

    /// <summary>
    /// Gravity 0 to 3 and smartness 1 to 3 are cast to and from this scale.
    /// </summary>
    public enum FinNum {
        Zero,
        One,
        Two,
        Three
    }

    /// <summary>
    /// True for a string that is neither null nor empty.
    /// </summary>
    public static bool Ex(this string s) {

        return !string.IsNullOrEmpty(s);
    }
}
