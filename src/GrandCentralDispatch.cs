using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;

public delegate void GrandCentralDispatchAction();

/// <summary>
/// Runs queued actions on the main thread, one per frame, through a coroutine on the first instance
/// that starts.
/// </summary>
public class GrandCentralDispatch : MonoBehaviour
{
    /// <summary>
    /// Static, so the queue outlives any instance; actions enqueued before an instance starts wait
    /// until one does. Worker threads enqueue while the main thread dequeues.
    /// </summary>
    private static ConcurrentQueue<GrandCentralDispatchAction> _queue = new ConcurrentQueue<GrandCentralDispatchAction>();

    private static GrandCentralDispatch _instance = null;

    private static GrandCentralDispatchAction _currentTask = null;


    /// <summary>
    /// Returns null until some instance has run Start.
    /// </summary>
    public static GrandCentralDispatch sharedInstance()
    {
        return _instance;
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    void Start()
    {
        // Only the first instance drives the queue; later ones start no coroutine.
        if (_instance == null)
        {
            _instance = this;
            StartCoroutine("CheckProcess");
        }
    }

    private IEnumerator CheckProcess()
    {
        while (true)
        {
            // At most one action runs per frame.
            if (_currentTask == null && _queue.TryDequeue(out _currentTask))
            {
                try
                {
                    _currentTask();
                    _currentTask = null;
                }
                catch (System.Exception e)
                {
                    // A throwing action is cleared too, so one failure does not stall the queue.
                    _currentTask = null;
                    Debug.Log(e.Message);
                }
            }
            yield return null;
        }
    }

    public void DispatchMainThread(GrandCentralDispatchAction action)
    {
        _queue.Enqueue(action);
    }

}
