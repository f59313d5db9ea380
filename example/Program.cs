/*
 * Two in-process peers share one memory channel: A publishes at address 1 and watches 2, and B
 * does the reverse. Each beats every 200 ms. After two seconds B stops, and the program waits for
 * an offline report before stopping A.
 */
using System;
using System.Threading;
using Microsoft.Extensions.Logging;
using Garretor.Comms.Contracts;
using Garretor.Comms.Heartbeats;

var channel = new MemoryCommunicator();
using var loggerFactory = LoggerFactory.Create(builder => builder.AddConsole());
var offline = new ManualResetEventSlim();
var peer = (string name, int local, int remote) =>
{
    var heart = new SystemTimeHeart<int, DateTimeContractBase>(channel
        , new HeartbeatConfig<int> { LocalAddress = local, RemoteAddress = remote, Timeout = 1, Interval = 200 }
        , loggerFactory.CreateLogger<SystemTimeHeart<int, DateTimeContractBase>>());
    heart.RemoteOnLine += (s, e) => Console.WriteLine(name + ": peer online");
    heart.RemoteOffLine += (s, e) => { Console.WriteLine(name + ": peer offline"); offline.Set(); };
    heart.Start();
    return heart;
};
var a = peer("A", 1, 2);
var b = peer("B", 2, 1);
Thread.Sleep(2000);
b.Stop();
// Blocks until the first offline handler sets the event, so A keeps checking until it notices B's
// silence.
offline.Wait();
a.Stop();
