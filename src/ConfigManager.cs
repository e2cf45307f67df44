/*
 * Singleton with an empty Awake and an empty handler for a finished Task.
 */
using UnityEngine;
using System.Threading.Tasks;

public class ConfigManager : Singleton<ConfigManager>
{
    #region MonoBehavior

    public override void Awake()
    {
    }

    #endregion

    #region Private Methods

    private void FetchComplete(Task i_FetchTask)
    {
    }
    #endregion
}
