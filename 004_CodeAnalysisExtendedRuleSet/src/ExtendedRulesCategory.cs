namespace CodeAnalysis.ExtendedRuleSet
{
    /// <summary>
    /// The category of the extended rules. Its resources (ExtendedRulesCategory.resx) hold each
    /// rule's name and resolutions, keyed by the rule's type name.
    /// </summary>
    internal static class ExtendedRulesCategory
    {
    }
}
