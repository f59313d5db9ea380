/*
 * xUnit tests run SystemTimeHeart instances with 100 ms ticks over one shared in-memory channel
 * and count online and offline events. One test checks a stopped peer is reported offline once;
 * the other writes the watched address by hand.
 */
using System;
using System.Threading;
using Microsoft.Extensions.Logging.Abstractions;
using Garretor.Comms.Contracts;
using Garretor.Comms.Heartbeats;
using Xunit;

public class HeartbeatTests
{
    readonly MemoryCommunicator _channel = new();
    /// <summary>
    /// These start at zero in each test because xUnit builds a new class instance per test; timer
    /// threads bump them while SpinUntil polls.
    /// </summary>
    int _online, _offline;

    SystemTimeHeart<int, DateTimeContractBase> Start(int local, int remote)
    {
        var heart = new SystemTimeHeart<int, DateTimeContractBase>(_channel
            , new HeartbeatConfig<int> { LocalAddress = local, RemoteAddress = remote, Timeout = 2, Interval = 100 }
            , NullLogger<SystemTimeHeart<int, DateTimeContractBase>>.Instance);
        heart.RemoteOnLine += (s, e) => Interlocked.Increment(ref _online);
        heart.RemoteOffLine += (s, e) => Interlocked.Increment(ref _offline);
        heart.Start();
        return heart;
    }

    [Fact]
    public void PeersComeOnlineAndStoppedPeerIsSeenOffline()
    {
        var a = Start(1, 2);
        var b = Start(2, 1);
        Assert.True(SpinWait.SpinUntil(() => a.RemoteIsOnline && b.RemoteIsOnline, 5000));
        b.Stop();
        Assert.True(SpinWait.SpinUntil(() => _offline > 0 && !a.RemoteIsOnline, 5000));
        // No second offline event arrives within a further second, so continued silence is
        // reported only once.
        Assert.False(SpinWait.SpinUntil(() => _offline > 1, 1000));
        a.Stop();
    }

    [Fact]
    public void PeerIsOnlineOnlyOnceItsValueChanges()
    {
        var a = Start(1, 2);
        Assert.False(SpinWait.SpinUntil(() => _online > 0, 500));
        // The test expects no online event from a value written once and never changed.
        _channel.SetData(2, new DateTimeContractBase());
        Assert.False(SpinWait.SpinUntil(() => _online > 0, 1000));
        // Each write carries a new timestamp; it is an hour old, yet still differs from the last
        // one, and the test expects this to bring the peer online.
        using var peer = new Timer(_ => _channel.SetData(2, new DateTimeContractBase { Value = DateTime.Now.AddHours(-1) }), null, 0, 100);
        Assert.True(SpinWait.SpinUntil(() => _online > 0, 5000));
        Assert.False(SpinWait.SpinUntil(() => _offline > 0, 2000));
        a.Stop();
    }
}
