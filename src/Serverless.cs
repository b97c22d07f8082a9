/*
 * Declares serializable data rows for items, purchase receipts, posts and pet stats. Every field
 * is public and marked for Unity serialization. String fields start empty, so an unset string is
 * never null. Receipt_Cell carries the same product id, purchase date and transaction id that
 * InAppManager.ProcessPurchase collects per receipt, plus a user id.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

using Amazon.CognitoIdentity;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.Lambda.Model;
using Amazon.Runtime;
using Amazon.SecurityToken;
using Amazon.SecurityToken.Model;

using Amazon;

[Serializable]
public class Param_Cell
{
    /// <summary>
    /// Item row: integer index, id, upgrade and count plus a float ItemCritical, tied to a user by
    /// UserID.
    /// </summary>
    [SerializeField] public int ItemIdx;
    [SerializeField] public int ItemID;
    [SerializeField] public int ItemUpgrade;
    [SerializeField] public int ItemCount;
    [SerializeField] public float ItemCritical;
    [SerializeField] public string UserID = string.Empty;
    [SerializeField] public string ItemGetDate = string.Empty;
}

[Serializable]
public class Receipt_Cell
{
    [SerializeField] public string UserID = string.Empty;
    [SerializeField] public string ProductID = string.Empty;
    [SerializeField] public string PurchaseDate = string.Empty;
    [SerializeField] public string TransactionID = string.Empty;
}

[Serializable]
public class Post_Cell
{
    [SerializeField] public int IsRecv;
    [SerializeField] public string Sender = string.Empty;
    [SerializeField] public string Reciver = string.Empty;
    [SerializeField] public string Body = string.Empty;
    [SerializeField] public string Present = string.Empty;
    /// <summary>
    /// Dates are kept as strings here, not DateTime values.
    /// </summary>
    [SerializeField] public string RecvDate = string.Empty;
    [SerializeField] public string MaxDate = string.Empty;
}

[Serializable]
public class PetInfo_Cell
{
    // DB
    [SerializeField] public int     PetType;
    /// <summary>
    /// Integer levels and steps come first, then float ratios and cooldowns, then the user id and
    /// text fields.
    /// </summary>
    [SerializeField] public int     PetLevel;
    [SerializeField] public int     PetStep;
    [SerializeField] public int     PetAddAttackStep;
    [SerializeField] public int     PetAddNormalRatioStep;
    [SerializeField] public int     PetAddCooldownStep;

    [SerializeField] public float   PetNormalRatio;
    [SerializeField] public float   PetSkillRatio;
    [SerializeField] public float   PetSkillRatioStep;
    [SerializeField] public float   PetCooltime;
    [SerializeField] public float   PetCooltimeStep;

    [SerializeField] public string  UserID      = string.Empty;
    [SerializeField] public string  PetName     = string.Empty;
    [SerializeField] public string  PetNext     = string.Empty;
    [SerializeField] public string  PetSkillName    = string.Empty;
    [SerializeField] public string  PetSkillDst     = string.Empty;
}
