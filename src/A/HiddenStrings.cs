namespace A
{
    /// <summary>
    /// The accessor through which the code hides its own strings. The strings are not part of this
    /// project: it holds none and decodes nothing, so every id gives an empty string.
    /// </summary>
    internal static class HiddenStrings
    {
        internal static string Get(int tnId)
        {
            return string.Empty;
        }
    }
}
