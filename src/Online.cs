/*
 * The players the game knows online: the local player and the friends.
 */
using System.Collections.Generic;
using UnityEngine;

public class Online : MonoBehaviour
{
    public static Online main;

    public List<User> players = new List<User>();

    void Awake()
    {
        main = this;
    }

    public void InitUsers()
    {
        players.Clear();
        players.Add(ProfileAssistant.main.local_profile);
    }
}
