/*
 * Drives the game in tests. Load builds a fresh scene pointed at a local payload server, Frames
 * steps the engine at a fixed delta, and Until steps and sleeps until a condition holds, failing
 * the test otherwise. One server is created for the whole run and shared by every test. Test
 * parallelisation is off because PlayerPrefs, the store queue and the scene are shared static
 * state.
 */
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    /// <summary>
    /// Started once, so tokens issued in one test stay known to the server in later tests.
    /// </summary>
    static readonly string server = new daeri.Server().address;

    // A new scene; clean also clears what the device keeps: PlayerPrefs, network, sign-in and the store.
    public static void Load(bool clean = true)
    {
        if (clean)
        {
            PlayerPrefs.DeleteAll();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            UnityPurchasing.pays = false;
            UnityPurchasing.pending.Clear();
        }
        // Set on every load, clean or not, which undoes a test that pointed the add-on at another
        // address.
        Scene.address = server;
        Scene.Load();
    }

    public static void Frames(int count, float deltaTime = 1f / 60f)
    {
        for (int i = 0; i < count; i++) Engine.Frame(deltaTime);
    }

    public static void Until(Func<bool> done)
    {
        // Up to 500 frames with 5 ms sleeps, at least 2.5 seconds, gives the background HTTP
        // request time to finish; the final Assert turns a timeout into a failure.
        for (int i = 0; i < 500 && !done(); i++)
        {
            Engine.Frame(1f / 60f);
            Thread.Sleep(5);
        }
        Assert.True(done());
    }
}
