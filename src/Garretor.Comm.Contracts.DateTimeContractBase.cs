/*
 * Wraps one DateTime; the example and tests use it as the heartbeat payload.
 */
using System;

namespace Garretor.Comms.Contracts
{
    public class DateTimeContractBase
    {
        public DateTime Value { get; set; }
    }
}
