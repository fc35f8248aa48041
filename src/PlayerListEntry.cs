using UnityEngine;

/// <summary>
/// One row of the online player list.
/// </summary>
public class PlayerListEntry : MonoBehaviour
{
    public UILabel PlayerNameText;

    /// <summary>
    /// Shows the player's nick name.
    /// </summary>
    public void Init(int actorNumber, string nickName)
    {
        PlayerNameText.text = nickName;
    }
}
