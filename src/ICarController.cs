public interface ICarController
{
    /// <summary>
    /// The steering input for this frame, from -1 to 1.
    /// </summary>
    float GetControl();

    /// <summary>
    /// Releases what the controller subscribed to.
    /// </summary>
    void Destroy();
}
