/*
 * Runs work handed over from other threads on the main thread. Initialize creates the one Loom
 * object when none is alive; QueueOnMainThread may be called from any thread, and the queued
 * actions run in order in the next Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Loom : MonoBehaviour
{
    private static Loom current;
    private static readonly List<Action> queued = new List<Action>();

    public static void Initialize()
    {
        if (current == null)
        {
            current = new GameObject("Loom").AddComponent<Loom>();
        }
    }

    public static void QueueOnMainThread(Action action)
    {
        lock (queued)
        {
            queued.Add(action);
        }
    }

    private void Awake()
    {
        current = this;
    }

    private void Update()
    {
        Action[] actions;
        lock (queued)
        {
            actions = queued.ToArray();
            queued.Clear();
        }
        foreach (Action action in actions)
        {
            action();
        }
    }
}
