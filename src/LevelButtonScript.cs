using UnityEngine;

/// <summary>
/// One entry of the level choice. Its button plays the level when it is unlocked, else offers it
/// for _LevelCost coins. A free level is always unlocked.
/// </summary>
public class LevelButtonScript : MonoBehaviour
{
    public string _LevelName;
    public int _LevelCost;

    // Not _LevelName alone: MenuManager keeps the level's best score under that key.
    string UnlockKey => "Unlocked" + _LevelName;

    public void UnlockLevel()
    {
        PlayerPrefs.SetInt(UnlockKey, 1);
        PlayerPrefs.Save();
    }

    public void LevelButton()
    {
        if (_LevelCost <= 0 || PlayerPrefs.HasKey(UnlockKey))
        {
            MenuManager.Instance.LoadLevelSelect();
            MenuManager.Instance.LoadLevel(_LevelName);
        }
        else
        {
            MenuManager.Instance.ShowLevelBuyPopup(this);
        }
    }
}
