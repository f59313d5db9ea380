/*
 * Read outcome: Code Fine with a Result, or Failed without one.
 */
namespace Garretor.Comms.Accessors
{
    public enum ExecuteCode
    {
        Fine,
        Failed
    }

    public class ExecuteResult<T>
    {
        public ExecuteCode Code { get; set; }

        public T Result { get; set; }
    }
}
