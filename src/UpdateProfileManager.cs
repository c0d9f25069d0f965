/*
 * Serializable reply shapes for profile updates and authentication, each carrying a success flag
 * and messages in English and Indonesian.
 */
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using System;

[System.Serializable]
public class UpdateProfileResponse
{
    public bool success;
    public string message_en;
    public string message_id;
    public int? new_diamond;
}

[System.Serializable]
public class AuthResponse
{
    public bool success;
    public string message_en;
    public string message_id;
    public int user_id;
    /// <summary>
    /// These empty defaults remain when a parsed reply omits the fields.
    /// </summary>
    public string username = "";
    public string email = "";
}
