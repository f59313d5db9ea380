/*
 * Abstract periodic heartbeat: Start creates a timer that fires at once and then every
 * Config.Interval milliseconds. On each tick it refreshes the local beat and then checks the
 * remote one, under a lock on the instance. Subclasses implement both steps and may set
 * RemoteIsOnline. The communicator, config and logger are fixed at construction.
 */
using System;
using System.Threading;
using Microsoft.Extensions.Logging;
using Garretor.Comms.Communicators;

namespace Garretor.Comms.Heartbeats
{
    /// <summary>
    /// 心跳基类
    /// </summary>
    public abstract class HeartBase<TAddress>
        where TAddress : struct
    {
        private Timer _timer;

        public abstract event EventHandler RemoteOnLine;

        public abstract event EventHandler RemoteOffLine;

        protected INoInteractionCommunicator<TAddress> NoInteractionCommunicator { get; }

        protected HeartbeatConfig<TAddress> Config { get; }

        protected ILogger Logger { get; }

        public bool RemoteIsOnline { get; protected set; }

        #region 构造
        protected HeartBase(INoInteractionCommunicator<TAddress> noInteractionCommunicator
            , HeartbeatConfig<TAddress> config
            , ILogger logger)
        {
            NoInteractionCommunicator = noInteractionCommunicator;
            Config = config;
            Logger = logger;
        }
        #endregion

        /// <summary>
        /// The lock keeps a slow tick from running alongside the next timer callback, and the
        /// refresh always precedes the check within a tick.
        /// </summary>
        public void Start() => _timer = new Timer(_ => { lock (this) { OnRefreshLocalHeartbeat(); OnCheckRemoteHeartbeat(); } }, null, 0, Config.Interval);

        /// <summary>
        /// Disposing the timer does not wait for a callback already running, and it leaves
        /// RemoteIsOnline at its last value; before Start this does nothing.
        /// </summary>
        public void Stop() => _timer?.Dispose();

        protected abstract void OnRefreshLocalHeartbeat();

        protected abstract void OnCheckRemoteHeartbeat();
    }

    public class HeartbeatConfig<TAddress>
    {
        public TAddress LocalAddress { get; set; }

        public TAddress RemoteAddress { get; set; }

        public double Timeout { get; set; }

        /// <summary>间隔（毫秒）</summary>
        public int Interval { get; set; }
    }
}
