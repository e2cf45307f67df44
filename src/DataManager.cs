/*
 * Persists a single GameData object to a binary file under the platform's persistent data path.
 * Awake runs a fixed sequence: load the file if present, rebuild the data when its init flag is
 * false, refresh skins and the levels dictionary, then zero the session attempt counter, saving
 * after each step. Save writes the whole object, and the first IO failure turns every later save
 * into a no-op for the rest of the run. Load failures delete the file and recreate default data.
 * Other classes change GameData directly and call Save themselves.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class DataManager : Singleton<DataManager>
{
    #region Private Members

    /// <summary>
    /// The leading slash is needed because FilePath appends this name directly to
    /// persistentDataPath.
    /// </summary>
    private const string k_FileName = "/GameData.gd";
    /// <summary>
    /// Set true by the first IOException in Save and never reset, so write attempts stop until the
    /// app restarts.
    /// </summary>
    private bool m_IsSaveDisabled;

    #endregion

    #region Public Members

    /// <summary>
    /// NonSerialized keeps Unity from serializing this field with the component. The data is
    /// written only by Save.
    /// </summary>
    [NonSerialized]
    public GameData GameData = new GameData();
    #endregion

    #region Properties

    public string FilePath
    {
        get
        {
            return string.Format("{0}{1}", UnityEngine.Application.persistentDataPath, k_FileName);
        }
    }
    #endregion

    #region MonoBehavior

    public override void Awake()
    {

        try
        {
            base.Awake();
            // Load must run first so the steps below work on stored data. When no file exists,
            // they work on the default-constructed GameData.
            Load();
            VerifyDataFile();
            UpdateSkins();
            UpdateLevelsDic();
            ClearTotalSessionAttempts();
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError(string.Format("Exception: DataManager-Awake: {0}", ex.Message));
            Singleton<GameManager>.Instance.GA.LogEvent("Exception", "DataManager-Awake", string.Format("{0}-{1}", ex.Message, ex.StackTrace), 0);
        }
    }

    #endregion

    public void VerifyDataFile()
    {
        // When the init flag is false, whether because no file existed or the stored data lacks
        // it, the file is removed and Create rebuilds and saves the data.
        if (GameData.IsDataInit == false)
        {
            Delete();
            Create();
        }
    }
    public void UpdateSkins()
    {
        GameData.UpdateSkins();
        Save();
    }
    public void UpdateLevelsDic()
    {
        GameData.UpdateLevelsDic();
        Save();
    }
    public void ClearTotalSessionAttempts()
    {
        Singleton<DataManager>.Instance.GameData.TotalSessionAttempts = 0;
        Singleton<DataManager>.Instance.Save();
    }
    public void Create()
    {
        GameData.Create();
        Save();
    }
    public void Save()
    {
        if (m_IsSaveDisabled == true)
        {
            return;
        }
        try
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            // File.Create truncates any existing file, so each save replaces the whole contents.
            using (FileStream stream = File.Create(FilePath))
            {
                binaryFormatter.Serialize(stream, GameData);
                stream.Close();
            }
        }
        catch (IOException ioEx)
        {
            m_IsSaveDisabled = true;
            UnityEngine.Debug.LogError(string.Format("Exception-IO: DataManager-Save: {0}", ioEx.Message));
            Singleton<GameManager>.Instance.GA.LogEvent("Exception-IO", "DataManager-Save", string.Format("{0}-{1}", ioEx.Message, ioEx.StackTrace), 0);
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError(string.Format("Exception: DataManager-Save: {0}", ex.Message));
            Singleton<GameManager>.Instance.GA.LogEvent("Exception", "DataManager-Save", string.Format("{0}-{1}", ex.Message, ex.StackTrace), 0);
        }
    }
    public bool IsFileExists()
    {
        return File.Exists(FilePath);
    }
    public void Delete()
    {
        try
        {
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError(string.Format("Exception: DataManager-Delete: {0}", ex.Message));
            Singleton<GameManager>.Instance.GA.LogEvent("Exception", "DataManager-Delete", string.Format("{0}-{1}", ex.Message, ex.StackTrace), 0);
        }
    }
    public void Load()
    {
        try
        {
            if (IsFileExists() == true)
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                using (FileStream stream = File.Open(FilePath, FileMode.OpenOrCreate))
                {

                    // The BufferedStream batches reads for the formatter. The deserialized object
                    // replaces the in-memory GameData as a whole.
                    GameData = (GameData)binaryFormatter.Deserialize(new BufferedStream(stream));
                    stream.Close();
                }
            }
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError(string.Format("Exception: DataManager-Load: {0}", ex.Message));
            Singleton<GameManager>.Instance.GA.LogEvent("Exception", "DataManager-Load", string.Format("{0}-{1}", ex.Message, ex.StackTrace), 0);
            // Unreadable data is discarded: the file is deleted and Create writes fresh defaults.
            Delete();
            Create();
        }
    }
    private void OnApplicationQuit()
    {
        // Saves once more on quit, so changes made since the last explicit Save are kept.
        Save();
    }
}
