// Stand-in for the remote data server, held in memory.
using System.Collections.Concurrent;
using Garretor.Comms.Accessors;
using Garretor.Comms.Communicators;

public class MemoryCommunicator : INoInteractionCommunicator<int>
{
    private readonly ConcurrentDictionary<int, object> _data = new();

    public void SetData<T>(int address, T value) => _data[address] = value;

    public ExecuteResult<T> GetData<T>(int address) => _data.TryGetValue(address, out var value)
        ? new() { Code = ExecuteCode.Fine, Result = (T)value }
        : new() { Code = ExecuteCode.Failed };
}
