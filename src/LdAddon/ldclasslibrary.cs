namespace LdAddon
{
    /// <summary>The add-on context that the calling program hands to some jobs; the jobs call none of its members.</summary>
    public class ldclasslibrary
    {
    }
}
