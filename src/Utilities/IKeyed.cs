namespace Norvonor.LPEngine.Utilities
{
    /// <summary>
    /// Anything looked up by a string key.
    /// </summary>
    public interface IKeyed
    {
        string Key { get; }
    }
}
