/*
 * Closes the settings view by deactivating its own GameObject.
 */
using UnityEngine;

public class SettingManager : MonoBehaviour
{
    public void Close()
    {
        gameObject.SetActive(false);
    }
}
