/*
 * Preload(预加载)
 */

using System;

internal class PreloadCarTask : Task
{
    public string CarDataName = "";
    public PreloadCarTask(string carDataName)
    {
        CarDataName = carDataName;
    }

    /// <summary>
    /// Tasks for the same CarDataName are equal and hash alike, so a task collection can recognise
    /// a duplicate preload.
    /// </summary>
    public override bool Equals(object obj)
    {
        PreloadCarTask task = obj as PreloadCarTask;
        return task != null && task.CarDataName == CarDataName;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(CarDataName);
    }

    public override void Start()
    {
        // The task passes itself as async state, and the load callback recovers it and sets its
        // progress to 1 and IsDone.
        Root.Instance.AssetMgr.LoadBundleAsync(CarDataName, (lor) =>
        {
            PreloadCarTask task = lor.AsyncState as PreloadCarTask;
            if (task != null)
            {
                task.Request.Progress = 1;
                task.Request.IsDone = true;
            }
        }, this);

        base.Start();
    }
}
