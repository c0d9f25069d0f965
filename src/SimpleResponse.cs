using System;

/// <summary>
/// Jawaban server yang paling sederhana: status dan pesan dalam dua bahasa.
/// </summary>
[Serializable]
public class SimpleResponse
{
    public bool success;
    public string message_en;
    public string message_id;
}
