/*
 * Publishes the local clock as a heartbeat and judges the remote peer alive by whether its
 * published clock value keeps changing. Refreshing writes DateTime.Now to the local address.
 * Checking reads the remote address and records when its value last changed. It raises the online
 * event when a changed value arrives while the peer is marked offline. It raises the offline event
 * once when no change is seen for longer than the configured timeout. The last seen value and its
 * change time are state shared between successive checks.
 */
using System;
using Microsoft.Extensions.Logging;
using Garretor.Comms.Accessors;
using Garretor.Comms.Communicators;
using Garretor.Comms.Contracts;

namespace Garretor.Comms.Heartbeats
{
    /// <summary>
    /// 设置远端服务器上对应LocalAddress的时间，获取远端LocalAddress的时间。
    /// </summary>
    /// <typeparam name="TAddress">地址类型，int或string</typeparam>
    /// <typeparam name="TDateTime">时间协议类型</typeparam>
    public class SystemTimeHeart<TAddress, TDateTime> : HeartBase<TAddress>
        where TAddress : struct
        where TDateTime : DateTimeContractBase,new()
    {
        public override event EventHandler RemoteOnLine;

        public override event EventHandler RemoteOffLine;

        #region 构造
        public SystemTimeHeart(INoInteractionCommunicator<TAddress> noInteractionCommunicator
            , HeartbeatConfig<TAddress> config
            , ILogger<SystemTimeHeart<TAddress, TDateTime>> logger) : base(noInteractionCommunicator, config, logger)
        {
        }
        #endregion

        protected override void OnRefreshLocalHeartbeat()
        {
            TDateTime dt = new TDateTime();
            dt.Value = DateTime.Now;
            NoInteractionCommunicator.SetData(Config.LocalAddress, dt);
        }

        /// <summary>
        /// Null until the first successful read. The first value only sets the baseline and does
        /// not raise the online event, since a single value cannot show that the peer's clock is
        /// advancing.
        /// </summary>
        private DateTime? _lastRemoteDateTime = null;

        private DateTime _lastChangeTime;

        protected override void OnCheckRemoteHeartbeat()
        {
            ExecuteResult<TDateTime> result = NoInteractionCommunicator.GetData<TDateTime>(Config.RemoteAddress);
            if (result.Code == ExecuteCode.Fine)
            {
                if (_lastRemoteDateTime == null)
                {
                    _lastRemoteDateTime = result.Result.Value;
                    _lastChangeTime = DateTime.Now;
                }
                else
                {
                    // A failed read or an unchanged value leaves the change time as it was, so a
                    // stale value counts towards the timeout.
                    if (_lastRemoteDateTime != result.Result.Value)
                    {
                        _lastRemoteDateTime = result.Result.Value;
                        _lastChangeTime = DateTime.Now;

                        if (RemoteIsOnline == false)
                        {
                            RemoteIsOnline = true;
                            RemoteOnLine?.Invoke(this, EventArgs.Empty);
                        }
                        else
                        {
                            RemoteIsOnline = true;
                        }
                    }
                }
            }

            // Example: with a timeout of 10 and the last change 12 seconds ago, 12 > 10, so the
            // peer goes offline. The RemoteIsOnline check stops the event from repeating on later
            // checks.
            if (_lastRemoteDateTime != null)
            {
                // Timeout is in seconds.
                if (RemoteIsOnline && (DateTime.Now - _lastChangeTime).TotalSeconds > Config.Timeout)
                {
                    RemoteIsOnline = false;
                    Logger.LogWarning("远端心跳超时.");

                    RemoteOffLine?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
