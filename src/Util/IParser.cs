/*
 * Parses an array of string values and reports the result as a Status.
 */
namespace Communicator.Util
{
    using Communicator.Model;

    public interface IParser
    {
        Status Parse(string[] values);
    }
}
