using UnityEngine;

/// <summary>
/// One row of the online player list.
/// </summary>
public class PlayerListEntry : MonoBehaviour
{
    public UILabel PlayerNameText;
    public int ActorNumber;

    /// <summary>
    /// Remembers which player this row is for and shows the player's nick name.
    /// </summary>
    public void Init(int actorNumber, string nickName)
    {
        ActorNumber = actorNumber;
        PlayerNameText.text = nickName;
    }
}
