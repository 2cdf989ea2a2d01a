namespace Crashers
{
    /// <summary>
    /// A power-up active on a car during a race.
    /// </summary>
    public interface IPowerUp
    {
        string Id { get; }

        void Update(CarStats stats, float deltaTime);

        IPowerupView CreateView();
    }
}
