/*
 * Serializable shapes for the referral reply: DataDisplayInvite reads success, message_id and
 * data.total_claims, while claims_list holds each claim's username and creation time.
 */
using UnityEngine;
using UnityEngine.Networking;

[System.Serializable]
public class ReferralClaim
{
    public string username;
    public string created_at;
}

[System.Serializable]
public class ReferralData
{
    public int total_claims;
    public ReferralClaim[] claims_list;
}

[System.Serializable]
public class ReferralResponse
{
    public bool success;
    public string message_en;
    public string message_id;
    public ReferralData data;
}
