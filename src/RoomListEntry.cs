using UnityEngine;

/// <summary>
/// One row of the online room list: the room's name and how full it is.
/// </summary>
public class RoomListEntry : MonoBehaviour
{
    public UILabel RoomNameText;
    public UILabel RoomPlayersText;

    /// <summary>
    /// Shows the room's name and its players as "count/max", for example "1/2".
    /// </summary>
    public void Init(string name, byte currentPlayers, byte maxPlayers)
    {
        RoomNameText.text = name;
        RoomPlayersText.text = currentPlayers + "/" + maxPlayers;
    }
}
