/*
 * Loads Vuforia data sets at startup and turns on AR rendering once they are in place. Start
 * clears the group list, then polls each frame until the ObjectTracker exists, and only then loads
 * every group's data set, one per frame. After the loop it sets the shared Toolbox load flag and
 * enables the ARCamera's VuforiaBehaviour.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 
using Vuforia;

public class ARDataSetManager : MonoBehaviour
{
    List<DataSetGroup> m_dataSetGroup;
   
    /// <summary>
    /// InitPath must run first, since LoadDataSetGroup adds to the list it creates.
    /// </summary>
    IEnumerator Start()
    {
        InitPath();
        yield return StartCoroutine(WaitTracker());
    }

    void InitPath()
    {
        m_dataSetGroup = new List<DataSetGroup>();
    }
   
    IEnumerator LoadDataSetGroup()
    {
        DataSetGroup dataSetGroup = new DataSetGroup();
        dataSetGroup.ID = 0;
        dataSetGroup.Name = "Demo_Anhui";
        m_dataSetGroup.Add(dataSetGroup);

        // LoadDataSets results are ignored, so the flag below is set even when a load fails.
        for (int i = 0; i < m_dataSetGroup.Count; ++i)
        {
            LoadDataSets(m_dataSetGroup[i].Name);
            yield return null;
        }

        Singleton<Toolbox>.Instance.m_bDatasetLoadFinish = true;
        GameObject.Find("ARCamera").GetComponent<Vuforia.VuforiaBehaviour>().enabled = true;
    }

	/// <summary>
	/// Behaves like the path-only overload but checks the given storage type and logs nothing.
	/// </summary>
	bool LoadDataSets(string dataSetPath ,Vuforia.VuforiaUnity.StorageType storageType)
	{
        if (!DataSet.Exists(dataSetPath, storageType))
        {
            return false;
        }

        var objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();

        var dataSet = objectTracker.CreateDataSet();

        if (!dataSet.Load(dataSetPath, storageType))
        {
            // The unloaded data set is destroyed so it does not stay registered with the tracker.
            objectTracker.DestroyDataSet(dataSet, false);
            return false;
        }

        // The tracker is stopped before activation and restarted after; a failed restart returns
        // false even if activation succeeded.
        objectTracker.Stop();

        var success = objectTracker.ActivateDataSet(dataSet);

        if (!objectTracker.Start())
        {
            return false;
        }

        return success;
    }

    IEnumerator WaitTracker()
    { 
        ObjectTracker objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        // GetTracker is retried once per frame until it returns a tracker.
        while (objectTracker == null)
        {
            objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            yield return null;
        }

        StartCoroutine(LoadDataSetGroup());
    }

    bool LoadDataSets(string dataSetPath)
    {
        if (!DataSet.Exists(dataSetPath))
        {
            Debug.LogError("Data set " + dataSetPath + " does not exist.");
            return false;
        }

        var objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();

        var dataSet = objectTracker.CreateDataSet();

        if (!dataSet.Load(dataSetPath))
        {
            Debug.LogError("Failed to load data set " + dataSetPath + ".");
            objectTracker.DestroyDataSet(dataSet, false);
            return false;
        }

        objectTracker.Stop();

        var success = objectTracker.ActivateDataSet(dataSet);

        if (!objectTracker.Start())
        {
            return false;
        }

        return success;
    }
}
