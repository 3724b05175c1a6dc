namespace Communicator.Parameter
{
    /// <summary>
    /// The type the container registers a device parameter set under; view models cast it to the
    /// concrete class.
    /// </summary>
    public interface IParameter
    {
    }
}
