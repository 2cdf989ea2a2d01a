namespace Crashers
{
    /// <summary>
    /// Index of each modifier in CarAnimationSettings.Modifiers.
    /// </summary>
    public enum CarAninmationModifier
    {
        OutOfControl
    }
}
