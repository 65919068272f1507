namespace A
{
    /// <summary>
    /// The accessor through which the code hides its own strings. The strings are not part of this
    /// project: it holds none and decodes nothing, so every id gives an empty string.
    /// </summary>
    internal static class c5017699bd238949a5e6169185bb7bd00
    {
        internal static string cefacc22d6b4f97f3e9b910add22e9b3f(int tnId)
        {
            return string.Empty;
        }
    }
}
