/*
 * Plays a list of tasks for a world character, on request or on the first start; a PlayerPrefs
 * flag keyed by chain ID stops repeats. Execute reuses the inherited pre-task phase to run them.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;
using static HouseHandler;



public class WorldEmmaEventChain : WorldEmmaTaskChain
{
    [Space(15), Header("Event settings")]
    public bool ExecuteFirstTimeSeen = true;
    public List<WorldEmmaTask> EventTasks;
    private void Start()
    {
        if (!ExecuteFirstTimeSeen)
            return;

        if (
            PlayerPrefs.GetInt("SEEN_EVENT_" + TaskChainID, 0) != 1
            )
        {
            // Auto-run passes no completion callbacks.
            Execute(HouseHandler.instance.worldEmma, null, null);
            PlayerPrefs.SetInt("SEEN_EVENT_" + TaskChainID, 1);
            PlayerPrefs.Save();
        }

    }

    public void Execute(WorldEmma emma, Action onComplete, Action<WorldEmmaTask> onCompletedTask)
    {
        this.emma = emma;
        this.onComplete = onComplete;
        this.onCompletedTask = onCompletedTask;
        // Replaces any existing pre-tasks with the event tasks.
        PreTasks = EventTasks;
        StartCoroutine(executeJobs(PreOrPostTask.Pre));
    }
}
