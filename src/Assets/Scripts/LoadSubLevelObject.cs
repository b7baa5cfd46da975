/*
 * Loads the scene named by SubLevelToLoad when that name is non-empty.
 */
using UnityEngine;

public class LoadSubLevelObject : MonoBehaviour
{
    public string SubLevelToLoad;

    public void LoadSubLevel()
    {
        if (SubLevelToLoad.Length > 0)
            Application.LoadLevel(SubLevelToLoad);
    }
}
