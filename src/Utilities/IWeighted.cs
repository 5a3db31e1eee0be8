namespace Norvonor.LPEngine.Utilities
{
    /// <summary>
    /// Anything picked by weighted random choice; a larger weight is picked more often.
    /// </summary>
    public interface IWeighted
    {
        int Weight { get; }
    }
}
