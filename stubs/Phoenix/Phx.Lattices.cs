// Stand-in for the Code Analysis Phoenix engine (Phx.Lattices): the three-valued lattice of the
// null analysis.
namespace Phx.Lattices
{
    /// <summary>
    /// Whether a value is proven non-null (Yes), proven null (No) or unknown (Maybe, the default).
    /// </summary>
    public enum YesNoMaybe
    {
        Maybe,
        Yes,
        No
    }
}
