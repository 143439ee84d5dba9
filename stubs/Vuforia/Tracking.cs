// Plain stand-in for the Vuforia AR SDK's image tracking, written for this project: a data set is
// the XML file QCAR/<name>.xml under Application.streamingAssetsPath naming its image targets
// (<ImageTarget name="..."/>); activating it makes one GameObject with a TrackableBehaviour per
// target. No camera image is read: the host sets each target's status (SetStatus) and its pose
// (its transform), standing in for what the camera would see.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

namespace Vuforia
{
    public static class VuforiaUnity
    {
        public enum StorageType { STORAGE_APP, STORAGE_APPRESOURCE }
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NOT_FOUND, DETECTED, TRACKED, EXTENDED_TRACKED }

        [SerializeField] private string m_TrackableName;
        private Status m_Status = Status.NOT_FOUND;

        public string TrackableName { get { return m_TrackableName; } internal set { m_TrackableName = value; } }
        public Status CurrentStatus { get { return m_Status; } }

        /// <summary>Host: what the camera sees of this target; traced when it changes.</summary>
        public void SetStatus(Status status)
        {
            if (status != m_Status)
            {
                m_Status = status;
                UnityHost.Trace("target " + m_TrackableName + " " + status);
            }
        }
    }

    public class DataSet
    {
        internal List<string> m_TargetNames = new List<string>();
        internal List<TrackableBehaviour> m_Trackables = new List<TrackableBehaviour>();

        /// <summary>The data set name, e.g. "Demo_Anhui": StreamingAssets/QCAR/Demo_Anhui.xml.</summary>
        public static bool Exists(string name)
        {
            return File.Exists(DataSetFile(name));
        }

        public static bool Exists(string path, VuforiaUnity.StorageType storageType)
        {
            return File.Exists(FullPath(path, storageType));
        }

        public bool Load(string name)
        {
            return LoadFile(DataSetFile(name));
        }

        public bool Load(string path, VuforiaUnity.StorageType storageType)
        {
            return LoadFile(FullPath(path, storageType));
        }

        private static string DataSetFile(string name)
        {
            return Path.Combine(Application.streamingAssetsPath, "QCAR", name + ".xml");
        }

        /// <summary>APPRESOURCE: under streaming assets; APP: under persistent data; ABSOLUTE: as given.</summary>
        private static string FullPath(string path, VuforiaUnity.StorageType storageType)
        {
            if (storageType == VuforiaUnity.StorageType.STORAGE_APPRESOURCE)
            {
                return Path.Combine(Application.streamingAssetsPath, path);
            }
            if (storageType == VuforiaUnity.StorageType.STORAGE_APP)
            {
                return Path.Combine(Application.persistentDataPath, path);
            }
            return path;
        }

        private bool LoadFile(string file)
        {
            if (!File.Exists(file))
            {
                return false;
            }
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(file);
            }
            catch (XmlException)
            {
                return false;
            }
            m_TargetNames.Clear();
            foreach (XmlElement e in doc.GetElementsByTagName("ImageTarget"))
            {
                m_TargetNames.Add(e.GetAttribute("name"));
            }
            return true;
        }
    }

    public abstract class Tracker
    {
        public bool IsActive { get; protected set; }

        public virtual bool Start()
        {
            IsActive = true;
            return true;
        }

        public virtual void Stop()
        {
            IsActive = false;
        }
    }

    public class ObjectTracker : Tracker
    {
        internal List<DataSet> m_Active = new List<DataSet>();
        private List<DataSet> m_Created = new List<DataSet>();

        public DataSet CreateDataSet()
        {
            DataSet dataSet = new DataSet();
            m_Created.Add(dataSet);
            return dataSet;
        }

        /// <summary>Drops a data set this tracker made; an active one is refused.</summary>
        public bool DestroyDataSet(DataSet dataSet, bool destroyTrackables)
        {
            // destroyTrackables is ignored here, so no trackable GameObjects are destroyed, unlike
            // Vuforia, which destroys the data set's trackable behaviours when it is true.
            return !m_Active.Contains(dataSet) && m_Created.Remove(dataSet);
        }

        /// <summary>Makes one GameObject with a TrackableBehaviour per image target.</summary>
        public bool ActivateDataSet(DataSet dataSet)
        {
            if (m_Active.Contains(dataSet))
            {
                return false;
            }
            foreach (string target in dataSet.m_TargetNames)
            {
                GameObject go = new GameObject(target);
                TrackableBehaviour tb = go.AddComponent<TrackableBehaviour>();
                tb.TrackableName = target;
                dataSet.m_Trackables.Add(tb);
            }
            m_Active.Add(dataSet);
            UnityHost.Trace("data set activated: " + string.Join(", ", dataSet.m_TargetNames));
            return true;
        }
    }

    public class StateManager
    {
        /// <summary>The trackables of the active data sets.</summary>
        public IEnumerable<TrackableBehaviour> GetTrackableBehaviours()
        {
            List<TrackableBehaviour> all = new List<TrackableBehaviour>();
            foreach (DataSet ds in TrackerManager.Instance.GetTracker<ObjectTracker>().m_Active)
            {
                foreach (TrackableBehaviour tb in ds.m_Trackables)
                {
                    if (tb != null)
                    {
                        all.Add(tb);
                    }
                }
            }
            return all;
        }
    }

    public class TrackerManager
    {
        private static TrackerManager s_Instance;
        private ObjectTracker m_ObjectTracker = new ObjectTracker();
        private StateManager m_StateManager = new StateManager();

        public static TrackerManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new TrackerManager();
                }
                return s_Instance;
            }
        }

        public T GetTracker<T>() where T : Tracker
        {
            // Only the ObjectTracker is kept, so any other tracker type gives null in this stub,
            // whereas Vuforia returns that tracker once it has been initialized.
            return m_ObjectTracker as T;
        }

        public StateManager GetStateManager()
        {
            return m_StateManager;
        }

        internal static void ResetStatic()
        {
            s_Instance = null;
        }
    }
}
