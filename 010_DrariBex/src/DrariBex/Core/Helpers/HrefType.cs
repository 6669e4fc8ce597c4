namespace DrariBex.Core.Helpers
{
    public enum HrefType
    {
        NormalHref,
        NewHref,
        NoHref
    }
}
