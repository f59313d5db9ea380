/*
 * Address-keyed store contract: write a value, or read one wrapped in ExecuteResult.
 */
using Garretor.Comms.Accessors;

namespace Garretor.Comms.Communicators
{
    public interface INoInteractionCommunicator<TAddress>
    {
        void SetData<T>(TAddress address, T value);

        ExecuteResult<T> GetData<T>(TAddress address);
    }
}
